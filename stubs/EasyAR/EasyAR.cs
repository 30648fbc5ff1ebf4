// Stand-in for EasyAR: image targets with their found / lost / load / unload events (the host has
// the camera find or lose a card), the image tracker that loads its targets at start, and the
// camera device that can be switched between the back and front cameras (a log line each time).
using System;
using UnityEngine;

namespace EasyAR
{
    public class Target
    {
        public int Id;
        public string Name;
    }

    public class ImageTargetBaseBehaviour : MonoBehaviour
    {
        static int nextId;

        public Target Target { get; private set; }

        public event Action<ImageTargetBaseBehaviour> TargetFound, TargetLost;
        public event Action<ImageTargetBaseBehaviour, ImageTrackerBaseBehaviour, bool> TargetLoad, TargetUnload;

        protected virtual void Awake()
        {
            Target = new Target { Id = ++nextId, Name = name };
        }

        protected virtual void Start()
        {
        }

        internal void Load(ImageTrackerBaseBehaviour tracker)
        {
            if (TargetLoad != null) TargetLoad(this, tracker, true);
        }

        public void Found()
        {
            if (TargetFound != null) TargetFound(this);
        }

        public void Lost()
        {
            if (TargetLost != null) TargetLost(this);
        }
    }

    public class ImageTrackerBaseBehaviour : MonoBehaviour
    {
        void Start()
        {
            foreach (ImageTargetBaseBehaviour target in GetComponentsInChildren<ImageTargetBaseBehaviour>()) target.Load(this);
        }
    }

    public enum CameraDeviceType
    {
        Default,
        Back,
        Front
    }

    public class CameraDeviceBaseBehaviour : MonoBehaviour
    {
        public CameraDeviceType CameraDeviceType = CameraDeviceType.Back;

        public void Close()
        {
            Debug.Log("EasyAR: camera device " + CameraDeviceType + " closed");
        }

        public bool Open(CameraDeviceType type)
        {
            CameraDeviceType = type;
            Debug.Log("EasyAR: camera device " + type + " opened");
            return true;
        }
    }
}

// Stand-in for the ShareREC screen recorder: available unless the host says this device can't
// record; starting and stopping are log lines.
using UnityEngine;

namespace cn.sharerec
{
    public class ShareREC
    {
        public static bool available = true;

        public static bool IsAvailable()
        {
            return available;
        }

        public static void StartRecorder()
        {
            Debug.Log("ShareREC: StartRecorder");
        }

        public static void StopRecorder()
        {
            Debug.Log("ShareREC: StopRecorder");
        }
    }
}

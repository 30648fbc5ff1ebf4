/*
 * Lets the player drag this object with the pointer as seen through BianPaoCamera, and calls
 * Children.Instance.DianHuo when it enters the trigger named CollidePlane.
 */
using UnityEngine;

public class ClickMove : MonoBehaviour 
{
	Camera moveCamera;
	//鼠标点击获取坐标
	Vector3 screenPoint;
	//缓冲系数
	public float Damping=10f;


	// Use this for initialization
	void Start ()
	{
		moveCamera = GameObject.Find("BianPaoCamera").GetComponent<Camera>();//独立出来的一个camera
	}

	void LateUpdate ()
	{
        //防止空判断
        if (Input.touchCount > 1)
        {
            return;
        }
        if (UICamera.selectedObject != null && !UICamera.selectedObject.name.Equals("UI Root"))
        {
            return;
        }
        //判断鼠标点击
        if (Input.GetMouseButtonDown(0))
		{

			// Records the object's screen depth on press, so the drag keeps it at that distance
			// from the camera.
			screenPoint = moveCamera.WorldToScreenPoint(transform.position);

		}
		
		if (Input.GetMouseButton(0)) 
		{
			//获取鼠标当前位置，在loadcamera界面**********
			Vector3 currentScreenPoint = moveCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
				// Eases toward the pointer: with Damping 10 at 60 fps, it closes about a sixth of
				// the gap each frame.
				transform.position = Vector3.Lerp(transform.position, currentScreenPoint, Time.deltaTime*Damping);
		}
	
	}

	void OnTriggerEnter (Collider other) 
	{
		if (other.name.Equals ("CollidePlane")) 
		{
			Children.Instance.DianHuo();
		}
	}
}

/*
 * Quits only after two Escape presses within three seconds. The first press shows an Android toast
 * asking the user to press again and records the time.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    float currentTime;
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (currentTime == 0)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.caltevia.toast.UntiyToast"))
                {
                    jc.CallStatic("Show", "再次点击返回键退出", 1);
                }
                currentTime = Time.time;
                
            }
            else if (Time.time - currentTime > 3.0f)
            {
                // A press more than three seconds later only clears the timer, so the next press
                // starts over and shows a new toast.
                currentTime = 0.0f;
            }
            else
            {
                Application.Quit();               
            }

        }

    }

}

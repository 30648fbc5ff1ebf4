/*
 * Each frame after Update, adjusts a UITexture on this object for the screen orientation. On a
 * screen taller than wide it rotates the texture 90 degrees and sets its width to 1080; otherwise
 * it keeps it upright at width 1920.
 */
using UnityEngine;

public class ScreenAdapt : MonoBehaviour {
    private UITexture texture;
    private int width;
    private int height;

    void Start()
    {
        texture = GetComponent<UITexture>();
        // Without a UITexture the component does nothing, because LateUpdate checks for null.
        if (texture)
        {
            width = texture.width;
            height = texture.height;
        }
    }

    void LateUpdate()
    {
        if(texture != null)
        {
            // A square screen is not taller than wide, so it takes the landscape branch. The
            // texture height is never changed here.
            if(Screen.width < Screen.height)    //竖屏
            {
                this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
                texture.width =1080;
            }
            else    //横屏
            {
                this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                texture.width = 1920;
            }
        }
    }
}

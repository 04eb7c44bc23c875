/*
 * Drags 2D objects with the mouse or a single touch. On button-down, Update raycasts at the
 * pointer and picks the hit object if it has pickedTag, or any hit object when isUseTag is true.
 * LateUpdate then moves the picked object by the pointer's world-space movement each frame. The
 * static flags isX and isY limit the drag to one axis. Release clears the pick.
 */
using UnityEngine;

public class Melsatro_Touch : MonoBehaviour
{
    public string pickedTag = "Picked";//Tag的名称，用来保证可以处理的物体..
    public AudioClip clickAudio;
    public ParticleSystem clickParticle;
    /// <summary>
    /// Static, so other scripts can read it. It becomes true once a picked object has moved and is
    /// cleared on release.
    /// </summary>
    public static bool isTouch;
    /// <summary>
    /// isX takes priority over isY. When both are false, the drag moves on both axes. Start resets
    /// both.
    /// </summary>
    public static bool isX;
    public static bool isY;
    public bool isUseTag;
    GameObject gameObjTouched;
    AudioSource audioSource;
    //--------------------------
    bool touching; //是否触控..
    public bool Touching
    {
        get
        {
            return touching;
        }
    }

    Vector2 lastMousePos;//记录上一步的值..
    Vector2 mouseOffset;//移动的位移量..
    public static GameObject DrodGameObject;
    void OnTouch(Vector2 mousePos)
    {
        touching = true;//发生了触控行为..
        //
        Vector2 curScreenPoint = new Vector2(Camera.main.ScreenToWorldPoint(mousePos).x, Camera.main.ScreenToWorldPoint(mousePos).y);//确定现在的屏幕点..
        // A zero-direction ray only returns a collider that overlaps the pointer's world point.
        RaycastHit2D hit = Physics2D.Raycast(curScreenPoint, Vector2.zero);//用射线检测来判断现在点击对象是哪一个..
        //
        if (hit)
        {
            if (hit.collider.gameObject.tag == pickedTag)
            {
                gameObjTouched = hit.collider.gameObject;//发现当前点击的屏幕是对应的物体..
                Melsatro_Touch.DrodGameObject = hit.collider.gameObject;
                if (audioSource != null && clickAudio != null)
                {
                    audioSource.clip = clickAudio;
                    audioSource.Play();

                }
            }
            // When true, any hit collider is picked, whether or not it has pickedTag, and the
            // click particle and sound play.
            if (isUseTag == true)//是否启用Tag限制
            {
                gameObjTouched = hit.collider.gameObject;//发现当前点击的屏幕是对应的物体..
                Melsatro_Touch.DrodGameObject = hit.collider.gameObject;
                if (clickParticle != null)
                {
                    clickParticle.Stop();
                    clickParticle.transform.position = (Vector2)Camera.main.ScreenToWorldPoint(mousePos);
                    clickParticle.Play();
                }
                if (audioSource != null && clickAudio != null)
                {
                    audioSource.clip = clickAudio;
                    audioSource.Play();

                }
            }
        }
    }

    void OnTouchRelease(Vector2 mousePos)
    {
        touching = false; //释放的话，就是不在触控当中..
        gameObjTouched = null;
        lastMousePos = Vector2.zero;//可以把这个值重置..

    }

    void OnTouchMove(Vector2 mousePos)//触控移动..
    {
        //如果是第一次移动的话，值为0，移动位移量为0，确定最开始的点..
        if (lastMousePos == Vector2.zero)
        {
            // A zero lastMousePos marks the first move, which only records the start point. No
            // offset is applied until the next frame.
            lastMousePos = new Vector2(Camera.main.ScreenToWorldPoint(mousePos).x, Camera.main.ScreenToWorldPoint(mousePos).y);
            return;
        }
        //第二次开始..
        mouseOffset = new Vector2(Camera.main.ScreenToWorldPoint(mousePos).x, Camera.main.ScreenToWorldPoint(mousePos).y) - lastMousePos;

        //必须要重新确定..
        lastMousePos = new Vector2(Camera.main.ScreenToWorldPoint(mousePos).x, Camera.main.ScreenToWorldPoint(mousePos).y);
        //开始要输出位置位移量..
        if (touching && gameObjTouched != null)
        {
            // Example: the pointer moves from (1,2) to (1.5,2.3). The offset is (0.5,0.3); with
            // isX set, only x moves by 0.5.
            if (isX == true)
            {
                gameObjTouched.transform.position = gameObjTouched.transform.position + new Vector3(mouseOffset.x, 0.0f, 0.0f);
            }
            else if(isY == true)
            {
                gameObjTouched.transform.position = gameObjTouched.transform.position + new Vector3(0.0f,mouseOffset.y,0.0f);
            }
            else
            {
                gameObjTouched.transform.position = gameObjTouched.transform.position + new Vector3(mouseOffset.x, mouseOffset.y, 0.0f);
            }
            isTouch = true;
            
        }
    }

    void Start()
    {
        touching = false;
        isX = false;
        isY = false;
        // The click sound needs an AudioSource on this object. Without one, clicks stay silent.
        if (GetComponent<AudioSource>())
        {
            audioSource = GetComponent<AudioSource>();
        }
        else
        {
            audioSource = null;
        }
    }


    void Update()
    {

        if (Input.GetMouseButtonDown(0))//如果点击了屏幕
        {
            OnTouch(Input.mousePosition);
        }
        if (Input.GetMouseButtonUp(0))//松开
        {
            OnTouchRelease(Input.mousePosition);
            isTouch = false;
        }
    }
    /// <summary>
    /// Moving in LateUpdate runs after Update has handled this frame's press or release.
    /// </summary>
    void LateUpdate()//每帧修改触控对象
    {
        if (touching && gameObjTouched != null) //如果在触控中，按下的物体不为空..
        {
            OnTouchMove(Input.mousePosition);
        }
    }


}

/*
 * Lets the mouse drag a sprite tool and sends it back to a stored home position on release. Every
 * instance raycasts each frame with 3D physics and writes the hit into the shared static target,
 * and only the instance that was hit starts the drag coroutine. That coroutine follows the cursor
 * while the button is held, keeping the grab offset. On release, unless isMove is set, LateUpdate
 * either glides the object home with O or snaps it to Pos, depending on Move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Melsatro_clickmove : MonoBehaviour
{
    /**
     * 以每日指记为基准校色
     */
    public int Rx = 195;//红色变化参数
    public int Gx = 147;//绿色变化参数
    public int Bx = 128;//蓝色变化参数

    /// <summary>
    /// Read from sharedMaterial in Start, before any tint, so it keeps the untinted colour.
    /// </summary>
    private Color originalColor; //定义专门接受当前颜色的变量  鼠标移走后背景颜色回到原始状态
    private SpriteRenderer spriteRenderer;

    public ParticleSystem clickParticle;                        // 点击粒子特效

    private Vector3 mp;                                         // 记录鼠标的坐标
    /// <summary>
    /// Shared by all instances; whichever instance raycasts last in a frame overwrites it.
    /// </summary>
    public static GameObject target;                            // 工具对象
    private Vector3 Pos;                                        // 工具的原始位置  
    public int Order;                                           // 打击顺序
    public bool color;                                          // 更换颜色是否播放
    public float times;                                         // 等待时间
    public float Sleep;                                         // 移动速度

    Camera cam;
    /// <summary>
    /// Reassigned in each Start, so it refers to the instance that started last.
    /// </summary>
    public static Melsatro_clickmove ClickObject;
    public AudioSource Error_Audio;                             // 错误音效
    public AudioSource click_Audio;                             // 点击音效
    public bool Move;                                           // 是否可以移动
    public static bool isMove;                                  // 是否正在移动




    // 开始
    void Start()
    {
        // 获取相机鼠标
        ClickObject = this;
        cam = Camera.main.GetComponent<Camera>();
        Pos = this.gameObject.transform.position;
        spriteRenderer = GetComponent<SpriteRenderer>();//获取对象课件渲染器
        originalColor = spriteRenderer.sharedMaterial.color;//获取材料球上的初始颜色
    }
    // 协程，延时赋值位置
    IEnumerator P()
    {
        if(times == 0)
        {
            times = 1;
        }
        yield return new WaitForSeconds(times);
        Pos = this.gameObject.transform.position;
    }
    void OnMouseEnter()//需要碰见的物体上需要添加碰撞器  鼠标移上去
    {
        if (!color)
        {
            // With the defaults 195, 147, 128 the tint is about (0.76, 0.58, 0.50); writing
            // material gives this renderer its own copy, so other sprites are untouched.
            spriteRenderer.material.color = new Color(Rx / 255f, Gx / 255f, Bx / 255f, 1f);
        }
    }
    void OnMouseExit()//鼠标移开执行的方法
    {
        spriteRenderer.material.color = originalColor;
    }
    // 更新
    void Update()
    {
        // 如果鼠标射中物体就执行协程
        // Every tool runs this raycast, so only the one that was hit drags itself.
        if (TarRaycast() && target == this.gameObject)
        {
            // True on every held frame, not only the press frame; the press-only effects are gated
            // inside OnMouseDown.
            if (Input.GetMouseButton(0))
            {

                // Unity also calls a method named OnMouseDown by itself when this object's
                // collider is clicked, and accepts it as a coroutine.
                StartCoroutine(OnMouseDown());

            }

        }
    }
    // 松开鼠标协程，恢复原始位置
    IEnumerator O()
    {

        // Stops within 0.1 units of Pos, measured in x and y only; MoveTowards never overshoots,
        // so with Sleep 5 at 60 fps each step is about 0.083 units, and a Sleep of 0 never
        // arrives.
        while ((Vector2.Distance(transform.position, Pos)) > 0.1f)
        {
            //根据距离平滑移动  为了方便观察慢速度移动
            transform.position = Vector3.MoveTowards(transform.position, Pos, Time.deltaTime * Sleep);
            yield return null;
        }
    }
    // 最后更新
    void LateUpdate()
    {
        // 松开鼠标且不在移动
        if (Input.GetMouseButtonUp(0) && !isMove)
        {
            // 如果能够移动且打中物体
            if(Move && target != null)
            {
                // 如果移动
                StartCoroutine("O");
                // Every instance runs this release check and target is shared, so each instance
                // with Move set has just started its own return, not only the dragged one.
                if (!color)
                {
                    // 移动中的sortingorder
                    this.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 7;
                }

            }
            else
            {
                this.transform.position = Pos;
            }
            
          
          
        }
    }

    public void RemakePos(Vector3 P)
    {
        // Home becomes the current position plus P: at (2, 1, 0) with P (0, -1, 0), the object
        // returns to (2, 0, 0).
        Pos = this.gameObject.transform.position + P;
    }
    // 检测鼠标是否选中
    public bool TarRaycast()
    {
        mp = Input.mousePosition;
        if (cam != null)
        {
            RaycastHit hit;
            Ray ray = cam.ScreenPointToRay(new Vector3(mp.x, mp.y, 0));
            // A 3D raycast with a 100-unit range, so tools need 3D colliders, unlike the 2D hint
            // raycast in the scene scripts.
            if (Physics.Raycast(ray, out hit, 100.0f))
            {
                target = hit.collider.gameObject;
                return true;
            }
        }
        return false;
    }
    // 鼠标按下
    IEnumerator OnMouseDown()//鼠标点击的方法   鼠标点下执行的方法
    {
        if (Input.GetMouseButtonDown(0))
        {
            click_Audio.Play();

            // 如果点击粒子不为空
            if (clickParticle != null)
            {
                clickParticle.Stop();
                // 重置粒子位置
                clickParticle.transform.position = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
                clickParticle.Play();
            }
        }
        Vector3 ScreenSpace = Camera.main.WorldToScreenPoint(transform.position);//将方法所在的场景里的对象的位置转化为【屏幕空间】,会返回Z轴的深度
        // Keeps the grab point: an object at x 3 and a cursor at x 2.5 give an offset of 0.5, so
        // the tool stays 0.5 right of the cursor instead of jumping.
        Vector3 offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, ScreenSpace.z));//将鼠标所在的【屏幕空间】位置信息转换为【游戏世界空间】，由于缺少Z轴的深度，此处使用目标对象的Z轴
        while (Input.GetMouseButton(0))//如果鼠标左键按住时
        {
            OnMouseEnter();//材料颜色发生变化  鼠标按下时
            target = this.gameObject;
            if (Input.GetMouseButtonUp(0))
            {
                OnMouseExit();//  鼠标放开时
            }
            Vector3 curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, ScreenSpace.z);//获取【屏幕空间】中鼠标的位置，使用前面存储的Z轴深度对晶体管对应到相机中，背景显示出来的坐标信息
            Vector3 CurPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + offset;//然后再将鼠标的【屏幕空间】位置转换为【游戏世界空间】
            target.transform.position = CurPosition; // 移动到鼠标的位置
            target = this.gameObject;

            // 移动中的sortingorder
            if (!color)
            {
                this.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 5;

            }

            // Waits for the next physics step, so the tool follows the cursor at the fixed-update
            // rate.
            yield return new WaitForFixedUpdate();
        }
    }
}

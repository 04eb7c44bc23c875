/*
 * Implements an on-screen joystick. A pointer-down while the MelsatroBookBag reports Closing
 * places the base under the pointer and starts tracking. Each frame the knob follows the mouse,
 * clamped to max_r from the base, and beyond movelen its normalized direction is published in the
 * static x, y and run, which Add_aim reads. Releasing the mouse button recentres both parts and
 * zeroes the outputs.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Add_Joystick : MonoBehaviour, IPointerDownHandler
{
    public RectTransform JoyBack;
    public RectTransform JoyStick;
    public static float x = 0;
    public static float y;
    public float max_r;
    public float movelen;
    public static bool run;
    private bool isMove;

    public GameObject clickparticle1;
    public GameObject BookBag;

    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonUp(0) && isMove)
        {
            run = false;
            isMove = false;
            JoyBack.localPosition = Vector3.zero;
            JoyStick.localPosition = Vector3.zero;
            x = 0;
            y = 0;
        }
        if (isMove)
        {
            run = false;
            JoyStick.position = Getmouspos();
            // The distance is measured before clamping, so a pointer far outside the ring still
            // counts as beyond movelen.
            float distance = Vector2.Distance(JoyStick.localPosition, Vector2.zero);
            if (distance > max_r)
            {
                JoyStick.localPosition = JoyStick.localPosition.normalized * max_r;
            }

            if (distance > movelen)
            {
                run = true;
                x = JoyStick.localPosition.normalized.x;
                y = JoyStick.localPosition.normalized.y;
            }
        }
    }

    public void OnPointerDown(PointerEventData ped)
    {
        if (BookBag.GetComponent<MelsatroBookBag>().GetBagCurState() == BagState.Closing)
        {
            MelsatroSoundManager.Instance.PlaySound("click1");
            MelsatroGameManager.getInstance().PlayParticle(clickparticle1);
            isMove = true;
            JoyBack.position = Getmouspos();
        }
           
    }

    Vector2 Getmouspos()
    {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        return new Vector2(mousePos.x, mousePos.y);
    }
}

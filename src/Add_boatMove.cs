/*
 * Drives the player boat, moving it each frame along the cur_direct of Manager's Add_Scene121.
 * While the rudder collider is on, it switches the left or right animation. Hitting an object
 * whose name contains Add_stone costs a life, with a sound, a particle on the lost icon and a
 * screen shake. At zero lives it stops the scene's motion, turns off the colliders and plays the
 * death animation, the fail card and a pop ad.
 */
using UnityEngine;
using System.Collections;
using DragonBones;

public class Add_boatMove : MonoBehaviour
{
    public GameObject game;
    private UnityArmatureComponent boatArmature;
    private GameObject manager;
    public GameObject FailCard;
    public GameObject rudder;
    public GameObject boatLifeIconParticle;
  

    /// <summary>
    /// The last direction that was animated starts at zero, so the first left or right direction
    /// plays its animation.
    /// </summary>
    private Vector2 lastVector = Vector2.zero;//初始方向
       


    private float boatspeed = 1.5f;
    // Use this for initialization
    void Start()
    {
        manager = GameObject.Find("Manager");
     

        boatArmature = gameObject.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
    }

    // Update is called once per frame
    void Update()
    {
          
          // The rudder collider is turned off at zero lives, which freezes the choice of
          // animation.
          if (rudder.GetComponent<BoxCollider2D>().enabled)
          {
              SetboatDirect();
          }

          transform.Translate(manager.GetComponent<Add_Scene121>().cur_direct * boatspeed * Time.deltaTime);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
       
        if (collision.collider.gameObject.name.Contains("Add_stone"))
        {
            MelsatroSoundManager.Instance.PlayOther(manager.GetComponent<Add_Scene121>().boatHitaudio);

            if (manager.GetComponent<Add_Scene121>().boatlifeNum > 0)
            {
                manager.GetComponent<Add_Scene121>().boatlifeNum--;

                MelsatroSoundManager.Instance.PlayOther(manager.GetComponent<Add_Scene121>().boatIcondeath_a);

                // After the decrement, boatlifeNum indexes the icon being lost, so going from 3 to
                // 2 plays the particle on boatlifeIcons[2].
                MelsatroGameManager.getInstance().PlayParticle(boatLifeIconParticle, manager.GetComponent<Add_Scene121>().boatlifeIcons[manager.GetComponent<Add_Scene121>().boatlifeNum].gameObject);

                StartCoroutine(ScreenShake());

            }
            // This is checked apart from the decrement so that the hit taking the last life also
            // starts the failure.
            if (manager.GetComponent<Add_Scene121>().boatlifeNum == 0)
            {
                #region 停止船的运动
                manager.GetComponent<Add_Scene121>().cur_direct = Vector2.zero;
                manager.GetComponent<Add_Scene121>().speed = 0;
                manager.GetComponent<Add_Scene121>().cur_obj = null;
                manager.GetComponent<Add_Scene121>().Stone_speed = 0;
                #endregion

                // Turning off both colliders keeps further stone hits from repeating the failure
                // sequence.
                gameObject.GetComponent<PolygonCollider2D>().enabled = false;
                rudder.GetComponent<BoxCollider2D>().enabled = false;
                StartCoroutine(boatanima());

            }         
        }

         
    }

    /// <summary>
    /// 船相对当前方向播放对应动画
    /// </summary>
    void SetboatDirect()
    {
        Vector2 curDirect = manager.GetComponent<Add_Scene121>().cur_direct;

        // Returning early keeps the same animation from restarting every frame.
        if (lastVector == curDirect)
            return;

        if (curDirect == Vector2.right)
        {
            boatArmature.animation.Play("boat_r");

            lastVector = Vector2.right;
        }
        else if (curDirect == Vector2.left)
        {
            boatArmature.animation.Play("boat_l");

            lastVector = Vector2.left;
        }
           
    }


    IEnumerator boatanima()
    {

        //销毁船
        boatArmature.animation.Play("boat_death", 1);
        yield return 0;
        // The one-frame wait lets lastAnimationState point at boat_death before its duration is
        // read.
        yield return new WaitForSeconds(boatArmature.animation.lastAnimationState.totalTime);

       MelsatroSoundManager.Instance.GetBackMusicAudioSource().volume = 0.3f;
       MelsatroSoundManager.Instance.PlayOther(manager.GetComponent<Add_Scene121>().Loseaudio,0.5f);
        FailCard.GetComponent<Animator>().enabled = true;

        #region 发对应ID的广告
        AdManager.Instance.LoadPopAd();
        #endregion
        yield return new WaitForSeconds(1);

      

    }

    IEnumerator ScreenShake()
    {
        // The first shake enables the Animator, which plays its default state, and later shakes
        // re-fire the playing trigger.
        if (!game.GetComponent<Animator>().enabled)
        {
            game.GetComponent<Animator>().enabled = true;
        }
        else
        {
            game.GetComponent<Animator>().SetTrigger("playing");
        }

        MelsatroSoundManager.Instance.PlayVoice(manager.GetComponent<Add_Scene121>().aVoice39, 1);

        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice39"));
    }

}

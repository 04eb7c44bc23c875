/*
 * Runs a three-stage cannon-placing sequence. Start places the camera at the first point, plays
 * the intro, and TalkTime enables the first button's Animator once the voice ends. A button calls
 * ButtonEvent1, which starts setAnimation with 3, 4 or 5 cannons. For each cannon, setAnimation
 * walks a helper armature left, reveals the cannon, and runs it back. It then either slides the
 * camera to the next stage through CameraMove, which enables that stage's button, or after stage 2
 * plays the closing voice and sets Melsatro_ScenesManage.isDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DragonBones;
public class Melsatro_Scenes7Script : MonoBehaviour {

    public UnityArmatureComponent Player;
    public UnityArmatureComponent PlayerAnimator;
    public Transform[] CameraPoints;
    public Transform[] Cannons;
    public Transform[] PlayerAnimatorPoints;

    private AudioSource audiosSource;
    public AudioClip[] AudioClips;
    public AudioSource RunAdios;
    public AudioSource RunAdioss;

    public Animator []Button;

    public float PlayerBrakMoveSpeed;
    public float PlayerMoveSpeed;
    public float CameraMoveSpeed;

    public GameObject clickparticle;
	// Use this for initialization
	void Start () {
        // The camera keeps z = -10 so it stays in front of the 2D scene while taking the first
        // point's x and y.
        Camera.main.transform.position = new Vector3(CameraPoints[0].position.x,CameraPoints[0].position.y,-10.0f);
        audiosSource = GetComponent<AudioSource>();
        audiosSource.clip = AudioClips[0];
        audiosSource.Play();
        StartCoroutine(TalkTime(0));
	}

    public void PlayClickparticle() {
        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
    }

    public IEnumerator TalkTime(int ButtonIndex)
    {
        Player.animation.Play("walk",-1);
        yield return new WaitForSeconds(1.0f);
        Player.animation.Play("talk2",-1);
        
        while (audiosSource.isPlaying)
        {
            yield return null;
        }
       
        // Enabling the Animator on the button is what lets that stage start, once the talking has
        // ended.
        Button[ButtonIndex].enabled = true;
        Player.animation.Play("stand2",-1);
        Player.GetComponent<Animator>().Play("PlayerBeatAnimation3Out");


        
    }
    public IEnumerator setAnimation(int index,int CannonsConst)
    {
        PlayerAnimator.gameObject.SetActive(true);
        PlayerAnimator.transform.position = PlayerAnimatorPoints[index].position;
        Player.GetComponent<Animator>().Play("PlayerBeatAnimation3Out");
        Button[index].Play("ShellButtonAnimationOut");
        yield return new WaitForSeconds(1.0f);

        // The cannon revealed is i + index*3 + CannonsConst/5, using integer division. Stage 0
        // reveals 0 to 2, stage 1 (4 cannons, 4/5 = 0) reveals 3 to 6, and stage 2 (5 cannons, 5/5
        // = 1) reveals 7 to 11. Cannons therefore needs 12 entries.
        for (int i = 0; i < CannonsConst;++i)
        {


            Player.animation.Play("stand2",-1);
            PlayerAnimator.animation.Play("promote",-1);
            RunAdioss.Play();
            // The walk ends once the helper's x is no more than 3 units right of the cannon about
            // to be revealed.
            while (PlayerAnimator.transform.position.x > Cannons[i + index * 3+CannonsConst/5].position.x + 3.0f)
            {
               
                PlayerAnimator.transform.position = Vector3.MoveTowards(PlayerAnimator.transform.position, new Vector3(Cannons[i].position.x + 2.0f, PlayerAnimator.transform.position.y, 0.0f), PlayerMoveSpeed * Time.deltaTime);
                yield return null;
                
            }
            RunAdioss.Stop();
            Cannons[i + index * 3 + CannonsConst/5].gameObject.SetActive(true);
            PlayerAnimator.animation.Play("run",-1);
            RunAdios.Play();
            // MoveTowards lands exactly on the target once it is within one step, so this
            // inequality ends the loop.
            while (PlayerAnimator.transform.position != PlayerAnimatorPoints[index].position)
            {
                PlayerAnimator.transform.position = Vector3.MoveTowards(PlayerAnimator.transform.position, PlayerAnimatorPoints[index].position, PlayerBrakMoveSpeed * Time.deltaTime);
                yield return null;
            }
            RunAdios.Stop();

        }
        PlayerAnimator.gameObject.SetActive(false);

        // Stages 0 and 1 hand off to the camera move. Only stage 2 plays AudioClips[1] and signals
        // the scene manager.
        if (index + 1 < 3)
        {
            StartCoroutine(CameraMove(index + 1));
        }
        else
        {
            Player.animation.Play("talk2",-1);


            audiosSource.clip = AudioClips[1];
            audiosSource.Play();
            while (audiosSource.isPlaying)
            {
                yield return null;
            }
            Melsatro_ScenesManage.isDone = true;
            Player.animation.Play("talk1",-1);
        }
    }



    public IEnumerator CameraMove(int index)
    {
        // The camera moves to the point's full position, including its z.
        while (Camera.main.transform.position != CameraPoints[index].position)
        {
            Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, CameraPoints[index].position, CameraMoveSpeed * Time.deltaTime);
            yield return null;
        }

        Button[index].enabled = true;
    }

    public void ButtonEvent1(int index)
    {
        // Maps the stage index to its cannon count. Any other index does nothing.
        switch (index)
        {
            case 0:
                StartCoroutine(setAnimation(index,3));
                break;
            case 1:
                StartCoroutine(setAnimation(index,4));
                break;
            case 2:
                StartCoroutine(setAnimation(index,5));
                break;
            default:
                break;
        }
    }
	// Update is called once per frame
	void Update () {
	
	}
}

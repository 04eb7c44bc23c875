using UnityEngine;
using System.Collections;

/// <summary>
/// The slingshot stone of ASC_Scene141. Once fired (ismove, cur_direct) it flies in a straight
/// line. A stone that meets a coconut still hanging knocks it down to the height of coconutsDown,
/// then leads to the next hint bout, or, once every coconut is down, to asVoice19 and End. A stone
/// that meets no coconut within its flight time is a miss: asVoice17, and the band is given back.
/// The coconut's collider doubles as its "still hanging" flag.
/// </summary>
public class ASC_BulletMove : MonoBehaviour
{
    //是否飞行
    public bool ismove;
    //飞行方向
    public Vector3 cur_direct;

    GameObject manager;
    float speed = 10f;
    //飞行时间，超过即未击中
    float f_time = 2f;

    void Start()
    {
        manager = GameObject.Find("Manager");
    }

    void Update()
    {
        if (ismove)
        {
            // cur_direct is a world direction, so the stone moves in world space whatever its
            // rotation.
            transform.position += cur_direct * speed * Time.deltaTime;
            f_time -= Time.deltaTime;
            if (f_time <= 0)
            {
                ismove = false;
                ASC_Scene141 scene = manager.GetComponent<ASC_Scene141>();
                // Run on the scene, since the stone is gone at the end of this frame.
                scene.StartCoroutine(Miss(scene));
                Destroy(gameObject);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (!ismove)
            return;
        ASC_Scene141 scene = manager.GetComponent<ASC_Scene141>();
        for (int i = 0; i < scene.Coconuts.Length; i++)
        {
            if (collider.gameObject == scene.Coconuts[i])
            {
                ismove = false;
                collider.enabled = false;
                MelsatroSoundManager.Instance.PlaySound(scene.attackcoconuts, 1);
                scene.StartCoroutine(CoconutDown(scene, scene.Coconuts[i]));
                Destroy(gameObject);
                break;
            }
        }
    }

    //椰子掉落
    IEnumerator CoconutDown(ASC_Scene141 scene, GameObject coconut)
    {
        Vector3 downPos = new Vector3(coconut.transform.position.x, scene.coconutsDown.transform.position.y, coconut.transform.position.z);
        yield return scene.StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(coconut, downPos, speed, false));
        for (int i = 0; i < scene.Coconuts.Length; i++)
        {
            if (scene.Coconuts[i].GetComponent<Collider2D>().enabled)
            {
                // Voicehint turns input back on when the hint ends.
                scene.StartCoroutine(scene.Voicehint());
                yield break;
            }
        }
        MelsatroSoundManager.Instance.PlayVoice(scene.asVoice19, 1);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice19"));
        scene.StartCoroutine(scene.End());
    }

    //未击中
    IEnumerator Miss(ASC_Scene141 scene)
    {
        MelsatroSoundManager.Instance.PlayVoice(scene.asVoice17, 1);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice17"));
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }
}

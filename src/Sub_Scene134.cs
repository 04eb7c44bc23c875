/*
 * Marks the add-and-subtract flag in the saved data, saves it, and moves the mermaid and the dog
 * to fixed positions at the same speed. After the dog arrives it stops bubble creation and loads
 * the MelsatroSelect scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Sub_Scene134 : MonoBehaviour
{
    public GameObject Dog;
    public GameObject Mermaid;

    float speed = 1f;//移动速度
    Vector3 DogPos = new Vector3(-4.43f, 3.95f, 0f);//小狗播放的动作到达位置
    Vector3 MermaidPos = new Vector3(-5.17f, 3.91f, 0f);//美人鱼播放的动作到达位置

    private void Start()
    {
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        if (!MelsatroGameManager.getInstance().ephemeralData.permanentData.b_AddandSubtract)
        {
            MelsatroGameManager.getInstance().ephemeralData.permanentData.b_AddandSubtract = true;
        }
        // Saves on every run, even when the flag was already true.
        MelsatroGameManager.getInstance().SaveData(Application.persistentDataPath);
        //到目标位置
        StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid, MermaidPos, speed, true));
        // Only the dog's move is awaited, so the scene may change before the mermaid arrives.
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog, DogPos, speed, true));
        // Expects a Sub_BubbleCreat on the same GameObject.
        GetComponent<Sub_BubbleCreat>().b_creat = false;
        //加载下一个场景
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("MelsatroSelect", 0)); 
    }
}

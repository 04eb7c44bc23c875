/*
 * Switches a tool stand between closed and open sprites; opening also disables its 2D collider and
 * activates every child after the first, and those children are counted as nails.
 */
using UnityEngine;
using DragonBones;

public class Add_tool : MonoBehaviour
{
    public Sprite[] numSprtites;                            // 钉子图片
    public Sprite toolOpenSprite;                           // 工具台打开图片
    public Sprite toolCloseSprite;                          // 工具台关闭图片

    // Use this for initialization
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
       
    }
    public int GetNailNum()
    {
        // Child 0 is not a nail, so four children give three nails and no children gives -1.
        return transform.childCount - 1;
    }
    
    // 打开工具台
    public void OpenTool()
    {
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<SpriteRenderer>().sprite = toolOpenSprite;

        // 显示钉子
        for (int i = 1; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
    
    // 关闭工具台
    public void CloseTool()
    {
        GetComponent<SpriteRenderer>().sprite = toolCloseSprite;
    }

}

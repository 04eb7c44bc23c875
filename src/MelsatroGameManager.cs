/*
 * Holds game-wide state and helpers in one component that is created on first use and kept across
 * scene loads. ephemeralData carries per-run flags such as b_input, which other scripts read and
 * write through getInstance. It also carries the unlock flags that SaveData and LoadData copy to
 * and from a file as the raw marshalled bytes of MelsatroPerManentDATA. The rest are helpers:
 * scene loading that lowers the input and back-button flags, a coroutine for straight-line moves,
 * particle placement, array shuffling, mouse picking and distance checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// A struct, so its fields change in place only when reached through a field chain such as
/// getInstance().ephemeralData.b_input. A copy held in a local variable leaves the manager
/// unchanged.
/// </summary>
public struct MelsatroEphemeralDATA
{
    //是否可以交互
   public bool b_input;
    //按钮是否点击过
    public bool b_buttonBackState;
    //是否在场景中销毁
    public bool b_DontDestroyOnLoad;
    //搜索小狗
    public bool b_SearchBaby;
    //是否通关
    public bool b_complete;
    //上个场景名
    public string LastSceneName;
    //永久数据
    public MelsatroPerManentDATA permanentData;
    //文件夹路径
    public string FloderPath;
    //文件名
    public string Filename;

    public string audioPath;
    public void Init()
    {
        b_input = false;
        b_buttonBackState = true;
        b_DontDestroyOnLoad = true;
        b_SearchBaby = false;
        b_complete = false;
        LastSceneName = string.Empty;
        // Sets every unlock flag to true; MelsatroHome later replaces them with the saved values
        // when the save file loads.
        permanentData.Init();
        // These two are joined onto a base path, so each one starts with a slash: base +
        // "/Melsatro_Ultima" + "/data".
        FloderPath = "/Melsatro_Ultima";
        Filename = "/data";
        audioPath = string.Empty;
    }
}

/// <summary>
/// SaveData writes this struct as its marshalled bytes in field order, and LoadData refuses a file
/// whose size differs. Adding, removing or reordering fields therefore stops older files from
/// loading. Each bool marshals as four bytes by default, so the seven fields take 28 bytes.
/// </summary>
public struct MelsatroPerManentDATA
{
    public bool b_CementNum;
    //加法解锁1
    public bool b_Addition;
    //加法解锁2
    public bool b_AdditionLock;
    //减法解锁1
    public bool b_Subtraction;
    //减法解锁2
    public bool b_SubtractionLock;
    //综合解锁1
    public bool b_AddandSubtract;
    //综合解锁2
    public bool b_AddandSubtractLock;

    public void Init()
    {
        b_CementNum = true;
        b_Addition = true;
        b_AdditionLock = true;
        b_Subtraction = true;
        b_SubtractionLock = true;
        b_AddandSubtract = true;
        b_AddandSubtractLock = true;
    }
    /// <summary>
    /// Copies field by field. Called on getInstance().ephemeralData.permanentData, it updates the
    /// manager's own copy because the whole chain is made of fields.
    /// </summary>
    public void Set(MelsatroPerManentDATA _data)
    {
        b_CementNum = _data.b_CementNum;
        b_Addition = _data.b_Addition;
        b_Subtraction = _data.b_Subtraction;
        b_AddandSubtract = _data.b_AddandSubtract;
        b_AdditionLock = _data.b_AdditionLock;
        b_SubtractionLock = _data.b_SubtractionLock;
        b_AddandSubtractLock = _data.b_AddandSubtractLock;

    }
}

public class MelsatroGameManager : MonoBehaviour {
    private static MelsatroGameManager _instance;
    public MelsatroEphemeralDATA ephemeralData;
    /// <summary>
    /// Runs when AddComponent creates the component, so ephemeralData already holds its defaults
    /// when getInstance returns.
    /// </summary>
    MelsatroGameManager()
    {
        ephemeralData.Init();
    }
    //单例
    public static MelsatroGameManager getInstance()
    {
        // Unity's == also treats a destroyed component as null, so a new manager is created if the
        // old one has been destroyed.
        if (_instance == null)
        {
           _instance = new GameObject("MelsatroGameManager").AddComponent<MelsatroGameManager>();
            // Keeps the object alive through scene loads, so ephemeralData lasts the whole run.
            DontDestroyOnLoad(_instance.gameObject);
        }
      
        return _instance;
    }

    public static bool b_load = true;

    /// <summary>
    /// 异步加载场景
    /// </summary>
    /// <param name="scene_name"></param>
    /// <param name="waittime"></param>
    /// <returns></returns>
    public IEnumerator LoadSceneAsync(string scene_name, float waittime = 0)
    {
        // Input and the back-button flag stay lowered through the wait and the load; only
        // b_buttonBackState is raised again at the end.
        ephemeralData.b_input = false;
        ephemeralData.b_buttonBackState = false;
        yield return new WaitForSeconds(waittime);
        AsyncOperation curoperation = SceneManager.LoadSceneAsync(scene_name);
        // With activation held back, progress stops at 0.9 once loading is done. The loop waits
        // for that value and then lets the scene switch.
        curoperation.allowSceneActivation = false;
        while (curoperation.progress < 0.9f)//进度条小于0.9时
        {
            yield return 0;
        }
        curoperation.allowSceneActivation = true;
        ephemeralData.b_buttonBackState = true;
    }

    public void LoadScene(string scene_name)
    {
        ephemeralData.b_input = false;
        ephemeralData.b_buttonBackState = false;
        // SceneManager.LoadScene switches scenes on a later frame, so b_buttonBackState is already
        // true again when this method returns, while b_input stays false.
        SceneManager.LoadScene(scene_name);
        ephemeralData.b_buttonBackState = true;
    }
    //直线匀速移动
    public IEnumerator MoveToPositionOnLine(GameObject obj, Vector3 target,float moveSpeed, bool b_local = true)
    {
        if (b_local)
        {
            // MoveTowards never steps past the target, so the position lands exactly on it and the
            // loop ends. At a moveSpeed of 4 and 60 frames per second, each step is about 0.067
            // units.
            while (obj.transform.localPosition != target)
            {
                obj.transform.localPosition = Vector3.MoveTowards(obj.transform.localPosition, target, moveSpeed * Time.deltaTime);
                yield return 0;
            }
        }
        else
        {
            while (obj.transform.position != target)
            {
                obj.transform.position = Vector3.MoveTowards(obj.transform.position, target, moveSpeed * Time.deltaTime);
                yield return 0;
            }
        }
         
    }  
    //播放粒子
   public void PlayParticle(GameObject cur_particle,GameObject pos)
    {
        // A null particle, or a null position object, returns without playing anything. Otherwise
        // the effect starts playing and is then moved to the position.
        if (cur_particle == null || pos == null)
            return;
        cur_particle.GetComponent<ParticleSystem>().Play();
        cur_particle.transform.position = pos.transform.position;
    }
    public  void PlayParticle(GameObject cur_particle, Vector3 pos)
    {
        if (cur_particle == null)
            return;
        cur_particle.GetComponent<ParticleSystem>().Play();
        cur_particle.transform.position = pos;
    }
    public void PlayParticle(GameObject cur_particle)
    {
        if (cur_particle == null)
            return;
        cur_particle.GetComponent<ParticleSystem>().Play();
        // This overload places the effect at the mouse's world position, taken from Getmouspos.
        cur_particle.transform.position = Getmouspos();
    }
    //位置数组打乱
    public void OutoforderTransform(GameObject[] objsArray, bool swapPositions = false)
    {
        // Makes len − 1 swaps, each between two distinct random indexes. Arrays of 0 or 1 elements
        // are left as they are, and with 2 elements the single swap always exchanges them.
        int len = objsArray.Length;
        for (int i = 0; i < len - 1; i++)
        {
            int[] rand = GetRandoms(2, 0, len);

            // With swapPositions set, the two objects also trade world positions, so their places
            // on screen change along with their order in the array.
            if (swapPositions)
            {

                Vector3 pos = objsArray[rand[0]].transform.position;
                objsArray[rand[0]].transform.position = objsArray[rand[1]].transform.position;
                objsArray[rand[1]].transform.position = pos;
            }
            GameObject temp = objsArray[rand[0]];
            objsArray[rand[0]] = objsArray[rand[1]];
            objsArray[rand[1]] = temp;
        }
    }
    //获取鼠标位置
    public Vector2 Getmouspos()
    {
        // Uses the mouse position with z at 0 and keeps only x and y of the result, for 2D use.
        Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        return new Vector2(v.x, v.y);
    }
    public GameObject RayCast_obj()
    {
        // A zero direction makes the ray a point test at the mouse position. The first collider
        // hit is returned, or null when nothing is there.
        RaycastHit2D hit = Physics2D.Raycast(Getmouspos(), Vector2.zero);
        if (hit.collider != null)
            return hit.collider.gameObject;
        return null;
    }

    //之间随机数
    public int[] GetRandoms(int sum, int min, int max)
    {
        // Draws values in [min, max) and rejects repeats until sum distinct values are collected,
        // so the range must hold at least sum values for the loop to end. For example,
        // GetRandoms(2, 0, 5) might draw 3, 3, 1 and return [3, 1].
        int[] result = new int[sum];
        int i = 0;
        while (i < sum)
        {
            int value = UnityEngine.Random.Range(min, max);
            bool taken = false;
            for (int m = 0; m < i; m++)
            {
                if (value == result[m])
                {
                    taken = true;
                }
            }
            if (!taken)
            {
                result[i] = value;
                i++;
            }
        }
        return result;
    }
    /// <summary>
    /// 判断两个之间长度
    /// </summary>
    /// <param name="go1"></param>
    /// <param name="go2"></param>
    /// <param name="len"></param>
    /// <returns></returns>
    public bool GetTwoObjLenth(GameObject go1,GameObject go2, float len=0.5f)
    {
        // len is compared with the squared distance, so the default of 0.5 accepts distances up to
        // about 0.71.
        if ((go1.transform.position - go2.transform.position).sqrMagnitude <= len)
            return true;
        else
            return false;
    }
    public bool GetTwoObjLenth(GameObject go1, Vector3 pos, float len = 0.5f)
    {
        if ((go1.transform.position - pos).sqrMagnitude <= len)
            return true;
        else
            return false;
    }
    public float GetTwoObjLenth(Vector3 v1, Vector3 v2)
    {
        // Unlike the other two overloads, this returns the plain distance rather than comparing a
        // squared one.
        return (v1 - v2).magnitude;
    }
    //save
    public bool SaveData(string path)
    {
        // path is a base directory such as Application.persistentDataPath. A failure to create the
        // folder is only logged, and the method goes on.
        try
        {
            //创建文件夹
            if (!Directory.Exists(path + ephemeralData.FloderPath))
            {
                Directory.CreateDirectory(path + ephemeralData.FloderPath);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        FileStream curfile = null;
        try
        {
            //打开文件
            if (!File.Exists(path + ephemeralData.FloderPath + ephemeralData.Filename))
            {
                // Create is used only when the file is missing. An existing file is opened with
                // Truncate, so no bytes from an earlier save remain past the new data.
                curfile = new FileStream(path + ephemeralData.FloderPath + ephemeralData.Filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            }
            else
            {
                curfile = new FileStream(path + ephemeralData.FloderPath + ephemeralData.Filename, FileMode.Truncate, FileAccess.ReadWrite, FileShare.ReadWrite);
            }
        }
        catch (Exception e)//打开失败
        {
            Debug.Log("error in SaveData Open" + e.Message);
            if (curfile != null)
                curfile.Close();
            return false;
        }
        //存储结构体
        byte[] buff = new byte[Marshal.SizeOf(ephemeralData.permanentData)];

        try
        {
            // The struct is copied into unmanaged memory and from there into buff, which gives its
            // marshalled bytes in field order. The memory is freed before the write.
            IntPtr ptruff = Marshal.AllocHGlobal(Marshal.SizeOf(ephemeralData.permanentData));
            Marshal.StructureToPtr(ephemeralData.permanentData, ptruff, false);
            Marshal.Copy(ptruff, buff, 0, Marshal.SizeOf(ephemeralData.permanentData));
            Marshal.FreeHGlobal(ptruff);
        }
        catch (Exception e)
        {
            Debug.Log("error in SaveData StructureToPtr :" + e.Message);
            curfile.Close();
            return false;
        }

        //写入文件
        try
        {
            // Returns true only after every byte is written and the file is closed.
            curfile.Write(buff, 0, buff.Length);
            curfile.Close();
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("error in SaveData Write" + e.Message);
            curfile.Close();
            return false;
        }

    }
    //加载 
    public bool LoadData(string path, ref MelsatroPerManentDATA data)
    {
        // A missing file returns false and leaves data untouched, so the caller's defaults stay in
        // place.
        if (!File.Exists(path + ephemeralData.FloderPath + ephemeralData.Filename))
            return false;
        //打开文件
        FileStream curfile = null;
        try
        {
            curfile = new FileStream(path + ephemeralData.FloderPath + ephemeralData.Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
        catch (Exception e)//打开失败
        {
            Debug.Log("error in LoadData Open" + e.Message);
            if (curfile != null)
                curfile.Close();
            return false;
        }

        // The file must be exactly the struct's marshalled size; any other length returns false
        // without reading anything.
        byte[] buff = new byte[Marshal.SizeOf(data)];
        //判断文件是否读取错误,判断大小不一致
        if (curfile.Length != Marshal.SizeOf(data) && curfile.CanRead)
        {
            curfile.Close();
            return false;
        }
        //读取文件内容
        try
        {
            curfile.Read(buff, 0, buff.Length);
            curfile.Close();
        }
        catch (Exception e)
        {
            Debug.Log("error in LoadData Read" + e.Message);
            curfile.Close();
            return false;
        }

        try
        {
            IntPtr ptruff = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.Copy(buff, 0, ptruff, buff.Length);
            // PtrToStructure rebuilds the struct from the copied bytes, and data is replaced only
            // when this step succeeds.
            data = (MelsatroPerManentDATA)Marshal.PtrToStructure(ptruff, typeof(MelsatroPerManentDATA));
            Marshal.FreeHGlobal(ptruff);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("error in SaveData PtrToStructure :" + e.Message);
            return false;
        }

    }
}

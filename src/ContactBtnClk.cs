/*
 * Button handlers for a contact panel: onClick shows it and onClose hides it, while
 * onClickPrivacy, only on Android, calls the static Java method jniOpenPrivaPolicy on the class
 * Const names.
 */
using UnityEngine;

public class ContactBtnClk : MonoBehaviour {

    public GameObject contactPannel;

	// Use this for initialization
	void Start () {
    
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void onClick() {
        contactPannel.SetActive(true);
    }

    public void onClickPrivacy()
    {

        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jni = new AndroidJavaClass(Const.Instance.JAVA_CLASS))
                jni.CallStatic("jniOpenPrivaPolicy");
        }
    }

    public void onClose()
    {
        contactPannel.SetActive(false);
    }
}

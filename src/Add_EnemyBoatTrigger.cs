/*
 * When something enters this boat's trigger, it is destroyed only if the Add_Scene124 on Manager
 * has this boat as aimBoat, matched by name. The boat then plays its hit sound, explosion particle
 * and death animation before removing itself.
 */
using UnityEngine;
using System.Collections;
using DragonBones;

public class Add_EnemyBoatTrigger : MonoBehaviour {

    private UnityArmatureComponent thisArmature;
   
    private GameObject manager;

	// Use this for initialization
	void Start () {

        manager = GameObject.Find("Manager");
        thisArmature = transform.GetChild(0).GetComponent<UnityArmatureComponent>();
    }
    void Update () {
	
	}
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (manager.GetComponent<Add_Scene124>().aimBoat != null && manager.GetComponent<Add_Scene124>().aimBoat.name == this.name)
        {
            Destroy(collider.gameObject);
            // Turning the collider off keeps later hits from starting a second death sequence
            // while the animation plays.
            this.gameObject.GetComponent<BoxCollider2D>().enabled = false;
            StartCoroutine(DestroyEnemyBoat());
            MelsatroSoundManager.Instance.PlayOther(manager.GetComponent<Add_Scene124>().boatHit_audio);
            MelsatroGameManager.getInstance().PlayParticle(manager.GetComponent<Add_Scene124>().ExplodeParticle,this.gameObject);
        }
        
    }

    IEnumerator DestroyEnemyBoat()
    {
        manager.GetComponent<Add_Scene124>().allEnemyNum--;
        //留时间播放动画
        thisArmature.animation.Play("boat_death",1);
        // Waiting one frame lets lastAnimationState refer to the boat_death just started before
        // its length is read.
        yield return 0;
        yield return new WaitForSeconds(thisArmature.animation.lastAnimationState.totalTime);
        Destroy(this.gameObject);
    }
}

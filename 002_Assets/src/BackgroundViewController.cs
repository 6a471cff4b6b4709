/*
 * Fires the Play trigger on the collected animators whenever the global drop-ground-count event
 * arrives, subscribing in Awake.
 */
using Assets.Code.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BackgroundViewController : MonoBehaviour {

    public GameObject CloudParent;

    public List<Animator> AnimatorList = new List<Animator>();

    private void Awake()
    {
        // This overwrites the inspector list with the active animators on this object and its
        // children.
        AnimatorList = transform.GetComponentsInChildren<Animator>().ToList();
        GlobalNofitier.Instance.OnEvent += OnEvent;
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the global notifier from calling back into a destroyed object.
        GlobalNofitier.Instance.OnEvent -= OnEvent;
    }

    // Update is called once per frame
    void Update () {
		
	}

    private void OnEvent(GlobalEvent arg1, GlobalEventArgs arg2)
    {
        if(arg1==GlobalEvent.DropGroundCountEvent)
        {
            foreach(var anim in AnimatorList)
            {
                anim.SetTrigger("Play");
            }
        }
    }
}

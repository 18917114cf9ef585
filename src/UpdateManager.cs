/*
 * Gives code outside MonoBehaviours a per-frame hook and a coroutine runner: the update delegate,
 * when set, is called from Update every frame, and IEnumeratorHandler starts the given enumerator
 * as a coroutine on this object.
 */
using System;
using System.Collections;
using UnityEngine;
using AlroZa;

public class UpdateManager : AlroZa.SingletonMonoBehaviour<UpdateManager>
{
    public Action update;

    public void IEnumeratorHandler(IEnumerator action)
    {
        StartCoroutine (action);

    }

    private void Update()
    {
        if (update != null)
        {
            update();
        }
    }
}

/*
 * Hides the SkeletonGraphic on the same object each time it is enabled, then sets its tint to
 * white one frame later. The first frame after enabling is therefore drawn fully transparent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class SpineFixer : MonoBehaviour
{
    SkeletonGraphic _skeletonGraphic;

    void OnEnable()
    {           
        if (_skeletonGraphic == null)
        {
            _skeletonGraphic = this.GetComponent<SkeletonGraphic>();
        }
        if (_skeletonGraphic != null)
        {
            _skeletonGraphic.color = Color.clear;
            StartCoroutine(iEFixGlanceBug());
        }
    }

    IEnumerator iEFixGlanceBug()
    {
        yield return null;
        _skeletonGraphic.color = Color.white;
    }
}

/*
 * At startup, sets render queue 2002 on every renderer's material on this object and its children.
 */
using UnityEngine;

public class MaskableObject : MonoBehaviour
{

    private void Start()
    {
        Renderer[] lRenderers = GetComponentsInChildren<Renderer>();

        for (int i = 0; i < lRenderers.Length; i++)
        {
            lRenderers[i].material.renderQueue = 2002;
        }
    }
}

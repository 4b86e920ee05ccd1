/*
 * Briefly swaps this object's renderer material for a flash material, then restores the material
 * captured in Start, so Start must run before the FlashColour coroutine.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public partial class ColourFlasher : MonoBehaviour
{
    public Material FlashMaterial;
    private Material startMaterial;

    public virtual void Start()
    {
        startMaterial = GetComponent<Renderer>().material;
        // Loads a fallback from Resources only if none was assigned.
        if (FlashMaterial == null)
            FlashMaterial = (Material)Resources.Load("Misc/FlashMaterial");

    }

    public virtual IEnumerator FlashColour()
    {
        gameObject.GetComponent<Renderer>().material = FlashMaterial;
        yield return new WaitForSeconds(0.1f);
        GetComponent<Renderer>().material = startMaterial;
    }
}

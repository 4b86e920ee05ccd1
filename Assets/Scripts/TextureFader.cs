/*
 * Fades a GUITexture's alpha toward a target over time; FlashWhenHit sets this object's alpha to
 * 0.2 and then starts Fade to bring it to zero over half a second.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public partial class TextureFader : MonoBehaviour
{
    private bool flashing;

    public virtual void Update()
    {
    }

    public virtual IEnumerator Fade(float start, float end, float length, GameObject currentObject)
    {
        // This is an exact float comparison, so Fade runs only if the alpha still equals start;
        // FlashWhenHit's 0.2 passes unless something changed the alpha in between.
        if (currentObject.GetComponent<GUITexture>().color.a == start)
        {
            float i = 0;
            while (i < 1)
            {
                Color color = currentObject.GetComponent<GUITexture>().color;
                color.a = Mathf.Lerp(start, end, i);
                currentObject.GetComponent<GUITexture>().color = color;
                yield return null;
                Color color1 = currentObject.GetComponent<GUITexture>().color;
                color1.a = end;
                currentObject.GetComponent<GUITexture>().color = color1;
                // With length 0.5 at 60 fps, i grows by about 0.033 per frame, so the fade lasts
                // about 30 frames.
                i += Time.deltaTime*(1/length);
            }
            Color color2 = currentObject.GetComponent<GUITexture>().color;
            color2.a = end;
            currentObject.GetComponent<GUITexture>().color = color2;
            flashing = false;
        }
    }

    public virtual IEnumerator FlashWhenHit()
    {
        Color color = gameObject.GetComponent<GUITexture>().color;
        color.a = 0.2f;
        gameObject.GetComponent<GUITexture>().color = color;
        yield return new WaitForSeconds(0.01f);
        StartCoroutine(Fade(0.2f, 0f, 0.5f, gameObject));
    }
}

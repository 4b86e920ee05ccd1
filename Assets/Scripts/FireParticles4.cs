/*
 * On each left click, spawns ParticleA where a ray from the mouse through the main camera hits,
 * and destroys that copy after twelve seconds.
 */
using System;
using UnityEngine;

[System.Serializable]
public partial class FireParticles4 : MonoBehaviour
{
    public GameObject ParticleA;

    public virtual void Update()
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Clicks that hit no collider within 200 units spawn nothing.
        if (Input.GetMouseButtonDown(0) && Physics.Raycast(ray, out hit, 200))
        {
            GameObject particles = Instantiate<GameObject>(ParticleA, hit.point, Quaternion.identity);
            Destroy(particles, 12f);
        }
    }
}

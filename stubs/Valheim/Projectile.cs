// Stand-in for Valheim's Projectile: flies from the velocity its launch sets, pulled down by gravity and slowed by
// drag, until it reaches the ground (the plane y = 0); there it stops, calls m_onHit and stays m_stayTTL seconds.
// m_ttl from launch destroys it in any case.
using System;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float m_gravity;
    public float m_drag;
    public float m_ttl = 4f;
    public float m_stayTTL = 1f;
    public bool m_stayAfterHitStatic;
    public Action<Collider, Vector3, bool> m_onHit;

    private Vector3 m_vel;
    private bool m_didHit;

    public Vector3 GetVelocity() => m_vel;

    /// <summary>The launch, as the bow's attack does it.</summary>
    public void Setup(Vector3 velocity) => m_vel = velocity;

    private void Update()
    {
        m_ttl -= Time.deltaTime;
        if (m_didHit)
        {
            m_stayTTL -= Time.deltaTime;
        }
        if (m_ttl <= 0f || (m_didHit && m_stayTTL <= 0f))
        {
            Destroy(gameObject);
            return;
        }
        if (m_didHit)
        {
            return;
        }
        m_vel = (m_vel + Vector3.up * (-m_gravity * Time.deltaTime)) * Mathf.Max(0f, 1f - m_drag * Time.deltaTime);
        Vector3 position = transform.localPosition + m_vel * Time.deltaTime;
        if (position.y <= 0f)
        {
            position.y = 0f;
            m_vel = Vector3.zero;
            m_didHit = true;
            m_onHit?.Invoke(null, position, false);
            if (!m_stayAfterHitStatic)
            {
                Destroy(gameObject);
            }
        }
        transform.localPosition = position;
    }
}

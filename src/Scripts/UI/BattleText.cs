/*
 * Floating battle text: moves by Velocity, fades, then destroys its material and object when
 * Lifetime runs out.
 */
using UnityEngine;

public class BattleText : MonoBehaviour
{
    public float Lifetime;
    public float FadeStart;
    public Vector3 Velocity;
    public Color Color;

    private float m_timer;

    private void Start()
    {
        m_timer = Lifetime;
    }

    private void Update()
    {
        m_timer -= Time.deltaTime;
        if (m_timer <= 0) {
            Destroy( renderer.material );
            Destroy( gameObject );
            return;
        }

        // With Lifetime 2 and FadeStart 0.5, alpha stays 1 until 1.5 seconds remain, then falls
        // linearly as timer / 1.5.
        float a = Mathf.Min( 1f, m_timer / (Lifetime - FadeStart) );
        renderer.material.color = new Color( Color.r, Color.g, Color.b, a );
        transform.localPosition += Velocity * Time.deltaTime;
    }

}

/*
 * Holds wind settings for the Swim scenes and spawns ocean particle prefabs around the game
 * camera. Other code reads wind and the camera through static getters that go through the
 * singleton instance, which must exist when they are called. Each frame the wind velocity is
 * rebuilt from angle and speed, and each particle entry spawns its prefab when its frequency range
 * says time has passed. The range is then re-rolled.
 */
using UnityEngine;
using System.Collections.Generic;

public class SystemGame : Singleton<SystemGame>
{
    [SerializeField] private Camera m_gameCamera;

    [SerializeField] private float m_windSpeed = 100.0f;
    [SerializeField] private float m_windAngle = -35.0f;

    private Vector2 m_windVelocity = Vector2.zero;

    /// <summary>
    /// One spawnable prefab with its own spawn interval range.
    /// </summary>
    [System.Serializable]
    class OceanParticle
    {
        public GameObject m_prefab;
        public MinMaxRange m_frequency = new MinMaxRange(1, 2);
    }

    [SerializeField] private List<OceanParticle> m_particles = new List<OceanParticle>();

    public static float GetWindSpeed()
    {
        return Singleton<SystemGame>.Get.m_windSpeed;
    }

    public static float GetWindAngle()
    {
        return Singleton<SystemGame>.Get.m_windAngle;
    }

    public static Vector2 GetWindVelocity()
    {
        return Singleton<SystemGame>.Get.m_windVelocity;
    }

    public static Camera GetGameCamera()
    {
        return Singleton<SystemGame>.Get.m_gameCamera;
    }

    void Start()
    {
        // Rotates (speed, 0) about z by the angle. Speed 100 at -35 degrees gives about (81.9,
        // -57.4).
        m_windVelocity =  Quaternion.Euler(0.0f, 0.0f, m_windAngle) * new Vector2(m_windSpeed, 0);
    }

    void Update()
    {
        // Rebuilt every frame, so changes to speed or angle during play take effect at once.
        m_windVelocity = Quaternion.Euler(0.0f, 0.0f, m_windAngle) * new Vector2(m_windSpeed, 0);

        foreach (var particle in m_particles)
        {
            if (SystemTime.TimePassed(particle.m_frequency) && particle.m_prefab != null)
            {
                // Viewport coordinates from -1 to 2 cover the view plus one view-size on every
                // side, so particles can appear off screen.
                GameObject obj = Instantiate(particle.m_prefab, (Vector2)m_gameCamera.ViewportToWorldPoint(new Vector2(Random.Range(-1.0f, 2.0f), Random.Range(-1.0f, 2.0f))), Quaternion.identity);
                obj.transform.parent = this.transform;
                // A new interval is drawn after each spawn so spacing varies.
                particle.m_frequency.Randomise();
            }
        }
    }
}

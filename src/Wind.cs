/*
 * Simulates gusting wind and publishes it to shaders as the global _WindForce vector. Initialize
 * stores the magnitude limit, angle swing and period bounds and sets static wind shader globals.
 * Update, called once per frame, draws a new random heading and strength when each period ends,
 * blends toward them, and passes the force through a damped spring. The parameterless constructor
 * picks the season from the name of a root object containing BA_Camera.
 */
using UnityEngine;

public class Wind
{
	private Vector3 m_force;
	private Vector3 m_forceTo;
	private Vector3 m_dir;
	
	private float m_time;
	private float m_timeT;
	private float m_ang;
	private float m_angTo;
	private float m_mag;
	private float m_magTo;
	
	private Vector3 m_fWind;
	private Vector3 m_vWind;
	private Vector3 m_sWind;

    private float m_timeStart;
    private float m_timeEnd;
    private float m_angMax;
    private float m_magMax;

    public Wind(Vector4 wind, ClientWindSetup windSettings)
    {
        Initialize(wind, windSettings);
    }

    /// <summary>
    /// Stops at the first matching root. The season words must appear in lowercase, since Contains
    /// is case-sensitive; if no season word or no such object is found, Initialize never runs, all
    /// limits stay zero and Update produces no wind.
    /// </summary>
    public Wind()
	{
        foreach (GameObject go in GameObject.FindObjectsOfType(typeof(GameObject)))
        {
            if (go.transform.parent == null && go.name.Contains("BA_Camera"))
            {
                if (go.name.Contains("autumn"))
                    Initialize(KingdomsClient.ClientBattle.BattleWindSettings.Autumn, KingdomsClient.ClientBattle.WindSettings);
                else if (go.name.Contains("spring"))
                    Initialize(KingdomsClient.ClientBattle.BattleWindSettings.Spring, KingdomsClient.ClientBattle.WindSettings);
                else if (go.name.Contains("summer"))
                    Initialize(KingdomsClient.ClientBattle.BattleWindSettings.Summer, KingdomsClient.ClientBattle.WindSettings);
                else if (go.name.Contains("winter"))
                    Initialize(KingdomsClient.ClientBattle.BattleWindSettings.Winter, KingdomsClient.ClientBattle.WindSettings);

                break;
            }
        }
    }

    /// <summary>
    /// Resets the force and timer so the next frame with nonzero deltaTime starts a new period;
    /// velocity and spring state are kept. The macro scale is divided by 1000 before upload, so 500
    /// becomes 0.5.
    /// </summary>
    public void Initialize(Vector4 windforce, ClientWindSetup windSettings)
    {
        m_magMax = windforce.x;
        m_angMax = windforce.y;
        m_timeStart = windforce.z;
        m_timeEnd = windforce.w;

        m_forceTo = m_force = Vector3.zero;
        m_time = 0f;

        if (windSettings != null)
        {
            Shader.SetGlobalFloat("_WindStrength", windSettings.WindStrength);
            Shader.SetGlobalFloat("_WindVelocity", windSettings.WindVelocity);
            Shader.SetGlobalFloat("_WindMacroScale", windSettings.WindMacroScale / 1000.0f);
            Shader.SetGlobalFloat("_WindMicroScale", windSettings.WindMicroScale);
        }
    }

    public void Update()
	{
		m_time -= Time.deltaTime;
		if (m_time < 0)
		{
			m_mag = m_magTo;
    		m_ang = m_angTo;
			
			// The period length is drawn between z and w. The new heading moves up to angMax
			// degrees either way: with 45, a heading of 10 can become anything from -35 to 55.
			m_timeT = m_time = Random.Range(m_timeStart, m_timeEnd);
			m_angTo = Random.Range(m_ang - m_angMax, m_ang + m_angMax);
			m_magTo = Random.Range(0.0f, m_magMax);
		}
		
		// The ratio runs from 1 at the start of a period down to 0 at its end, so the blend moves
		// from the old values toward the targets. A zero-length period goes straight to the targets.
		float ratio = m_timeT > 0f ? Easing.Function(Easing.Equation.Linear, m_time / m_timeT, 0f, 1f, 1f) : 0f;
		
		float ang = (m_ang * ratio + m_angTo * (1 - ratio)) * Mathf.Deg2Rad;
		float mag = m_mag  * ratio + m_magTo * (1 - ratio);
		
		var xComa = Mathf.Cos(ang) * mag;
		var zComa = Mathf.Sin(ang) * mag;
		
		m_dir = new Vector3(xComa, 0f, zComa);
		m_forceTo = m_dir.normalized * Random.Range(m_dir.magnitude * 0f, m_dir.magnitude * 2f);
		m_force = m_force + (m_forceTo - m_force) * Time.deltaTime;
		
		// Spring step: the accumulators add force and velocity, subtract the spring term, then
		// keep 20% of velocity and 60% of spring each call, so damping depends on frame rate.
		m_vWind = m_vWind + m_force;
		m_fWind = m_fWind + m_vWind;
		
		m_fWind = m_fWind - m_sWind;
		m_sWind = m_sWind + m_fWind * 0.25f;
		
		m_vWind = m_vWind - (m_vWind * 0.8f);
		m_sWind = m_sWind - (m_sWind * 0.4f);
		
		Shader.SetGlobalVector("_WindForce", m_fWind);
	}
}

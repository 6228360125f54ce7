/*
 * Lists named particle effects with show conditions and prefab sets, plus tomb and plague effects
 * and the ambient timing range and roll chance.
 */
using UnityEngine;

/// <summary>
/// Serializable, so an array of these can be edited inside the component.
/// </summary>
[System.Serializable]
public class ParticleEffectInfo
{
    public ShowCondition ShowCondition;
    public string Name;
    public GameObject[] Prefabs;
}

public class ClientParticleSetup : MonoBehaviour
{
    public ParticleEffectInfo[] ParticleEffectsInfo;
    public GameObject TombParticleEffect;
    public GameObject PlagueParticleEffect;
    public float ParticleAmbientTimeMin = 120f;
    public float ParticleAmbientTimeMax = 240f;
    public float ParticleAmbientRollPercent = 50f;
}

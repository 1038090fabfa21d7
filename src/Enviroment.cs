/*
 * Holds one environment's light value, fog colour and materials; SetFog turns global fog on in
 * that colour.
 */
using UnityEngine;

public class Enviroment : MonoBehaviour
{
    public float lightValue;
    [SerializeField] private Color fogColor;
    [SerializeField] private Material[] materials;

    public void SetFog()
    {
        RenderSettings.fog = true;
        RenderSettings.fogColor = fogColor;
    }

    public Material[] GetEnvMaterials()
    {
        return materials;
    }
}

using System.Collections;
using UnityEngine;
using Spine;

public class TestShader : MonoBehaviour
{
    /// <summary>
    /// Shader.Find returns null if no shader has this name.
    /// </summary>
    public string shaderName = "Spine/SkeletonGraphic (Premultiply Alpha)";

    public Color targetColor = new Color(0,0,0,1);

    private Material m;

    void Start()
    {
        m = GetComponent<MeshRenderer>().materials[0];
    }

    void Update()
    {
        // Pressing 9 on either the main row or the keypad switches every material on this renderer
        // to the named shader and fades each toward targetColor, one coroutine per material.
        if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
        {
            GetMaterial();
        }
    }

    public void GetMaterial()
    {
        Material[] materials = GetComponent<MeshRenderer>().materials;

        for (int i = 0; i < materials.Length; i++)
        {
            materials[i].shader = Shader.Find(shaderName);
            StartCoroutine(ChangeShaderColor(materials, i, targetColor, 0.0011f));
        }
    }

    public IEnumerator ChangeShaderColor(Material[] materials, int i, Color targetColor, float speed)
    {
        // Only the red channel decides when a fade ends. Each frame closes Time.deltaTime × 0.0011
        // of the remaining gap, about 0.0018% at 60 fps.
        while (Mathf.Abs(materials[i].color.r - targetColor.r) >= 0.000001f)
        {
            materials[i].color = Color32.Lerp(materials[i].color, targetColor, Time.deltaTime * speed);

            yield return null;
        }

        yield return null;
    }
}

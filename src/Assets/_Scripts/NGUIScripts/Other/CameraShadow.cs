using UnityEngine;

/// <summary>
/// Camera Shadow script - Renders the camera with a replacement shader
/// </summary>
public class CameraShadow : MonoBehaviour 
{
    public Shader shadowShader;

    private Camera shadowCamera;

    void Awake()
    {
        shadowCamera = this.GetComponent<Camera>();
        // With an empty tag, every object is rendered with the replacement shader.
        shadowCamera.SetReplacementShader(shadowShader, "");
    }
}

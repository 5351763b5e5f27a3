/*
 * Holds only public fields, a GameObject, Camera, Size, scale cap and flag, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class TakeShot : MonoBehaviour
{
    public GameObject CheatObj;
    public Camera camera;
    public Size device;
    public float maxScale = 2048;
    public bool Enable = true;

}

/*
 * A scene-wide singleton holding shared prefabs and audio sources, such as the button, cursor and
 * reload sounds that the shop code plays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
public class World : SingletonMonoBehaviour<World>
{
    public GameObject WaterPro;
    public GameObject WaterBasic;
    public GameObject BloodPreafb;
    public GameObject asarutoraifuru;
    public AudioSource Music;

    public AudioSource celebrate;
    public AudioSource reload;
    public AudioSource button;
    public AudioSource cursor;

    public void AddArm()
    {
        // Spawns 50 copies of the asarutoraifuru prefab, all at (0, 0, 15) with no rotation.
        for (int i = 0; i < 50; i++)
        {
            Vector3 pos = new Vector3(0, 0, 15);
            GameObject asString = Instantiate(asarutoraifuru, pos, Quaternion.identity);
        }
    }
}

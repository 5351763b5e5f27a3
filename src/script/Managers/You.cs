using UnityEngine;

/// <summary>
/// The city
/// </summary>
public class You : SingletonMonoBehaviour<You>
{
    public bool LowPerformance;
}

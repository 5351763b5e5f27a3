/*
 * Gives each subclass T one static instance: Awake stores the latest to wake and calls SubAwake,
 * and Ins searches the scene while none is stored.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T ins;

    public static T Ins
    {
        get
        {
            if (ins == null)
            {
                ins = FindObjectOfType<T>();
            }
            return ins;
        }
    }

    protected virtual void Awake()
    {
        ins = this as T;
        SubAwake();
    }

    public virtual void SubAwake()
    {
    }
}

/*
 * Keeps the player's money. Value is the real total and LateValue the figure shown; MoveValue
 * counts the shown figure toward the total while a sound plays. ChangedCoin adds to Value and
 * restarts that count, so only one count runs at a time. Initialize runs from Awake or from
 * ChangedCoin, whichever comes first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinHolder : SingletonMonoBehaviour<CoinHolder>
{
    public AudioSource audioSource;
    public int LateValue;
    public int Value;
    public Text CoinHolderText;
    public Coroutine c_MoveValue;
    public Vector3 TargetPos;
    public Transform CoinTarget;
    public bool Initialized;
    protected override void Awake()
    {
        base.Awake();
        Initialize();
    }
    public void Initialize()
    {
        if (Initialized)
        {
            return;
        }
        Value = 0;
        LateValue = 0;
        CoinHolderText = GetComponent<Text>();
        TargetPos = CoinTarget.position;
        Initialized = true;
    }

    public void ChangedCoin(int _value)
    {
        Initialize();
        Value += _value;
        if (c_MoveValue != null)
        {
            StopCoroutine(c_MoveValue);
        }
        c_MoveValue = StartCoroutine(MoveValue());
    }

    public IEnumerator MoveValue()
    {
        audioSource.Play();
        float lerp = 0.0f;
        float Speed = 1.0f;
        while (Value != LateValue)
        {
            lerp = Mathf.Clamp(lerp + Time.deltaTime * Speed, 0, 1);
            // The int cast truncates, and lerp reaches 1 within about a second, where Lerp returns
            // Value and the loop ends. Counting from 0 to 100 with lerp 0.016 shows 1 on the first
            // frame.
            LateValue = (int)Mathf.Lerp((float)LateValue, (float)Value, lerp);
            CoinHolderText.text = "Money " + LateValue.ToString();
            yield return null;
        }
        audioSource.Stop();

    }



}

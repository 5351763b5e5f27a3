/*
 * A coin label that flies to the money counter. Initialize sets "+value" and the start position,
 * and Move eases the label toward CoinHolder's target. Only on arrival is the value added to the
 * total, before the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Coin : MonoBehaviour
{
    public Text CoinText;
    public int value;
    public void Initialize(int _value,Vector3 FirstPos)
    {
        CoinText = GetComponent<Text>();
        transform.SetAsFirstSibling();
        value = _value;
        CoinText.text = "+" + value.ToString();
        transform.position = FirstPos;
        StartCoroutine(Move());
    }


    public IEnumerator Move()
    {
        
        Vector3 targetPos = CoinHolder.Ins.TargetPos;
        Vector3 firstPos = transform.position;
        float lerp = 0.0f;
        // Starting speed is 0.01 to 0.02 per second and grows by 1.1 × lerp each frame, so the
        // coin barely moves at first and then accelerates.
        float Speed = Random.value * 0.01f + 0.01f;
        while (lerp < 1.0f)
        {
            Speed += lerp * 1.1f; 
            lerp = Mathf.Clamp(lerp + Time.deltaTime * Speed,0,1);
            transform.position = Vector3.Lerp(firstPos, targetPos, lerp);
            yield return null;
        }

        CoinHolder.Ins.ChangedCoin(value);
        Destroy(gameObject);
    }




}

/*
 * Manages the sight image and the enemy lock-on set. SetSite and ClearSize store a SiteInfo and
 * restart a coroutine that eases the image's sizeDelta toward it. Each Update, ChangeLock asks
 * EnemyManager for enemies that have ray reach within the site's distance and lock-on limit. It
 * calls LockOut on previously locked enemies that dropped out and LockOn on each current one, then
 * replaces the set. The image colour fades toward LockOnColor while anything is locked and toward
 * ClearColor otherwise. ThingManager reads CurrentSite.Distance as part of its raycast range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SiteManager : SingletonMonoBehaviour<SiteManager>
{
    public Dictionary<string, Enemy> LockedOnEnemys = new Dictionary<string, Enemy>();
    public Image myImage;
    public RectTransform LeftBottom, RightTop, myRect;
    public SiteInfo NormalSite, CurrentSite;
    public Coroutine c_ChangingSize;
    public Color targetColor;
    public Color LockOnColor;
    public Color ClearColor;
    public Coroutine c_ChangingColor;

    public override void SubAwake()
    {
        // NormalSite is the site that ClearSize always returns to.
        NormalSite = new SiteInfo(new Vector2(600f, 600f), 20f, 2);
        CurrentSite = NormalSite;
        targetColor = ClearColor;
        myImage = GetComponent<Image>();
        myRect = myImage.GetComponent<RectTransform>();
        ClearSize();
    }

    public void ClearSize()
    {
        CurrentSite = NormalSite;
        // Stops any running resize first, so two coroutines do not both write sizeDelta.
        if (c_ChangingSize != null) StopCoroutine(c_ChangingSize);
        c_ChangingSize = StartCoroutine(ChangingSite(CurrentSite));
    }

    public void SetSite(SiteInfo siteInfo)
    {
        // Equal values leave the running ease untouched instead of restarting it.
        if (IsSameSite(siteInfo, CurrentSite)) return;
        CurrentSite = siteInfo;
        if (c_ChangingSize != null) StopCoroutine(c_ChangingSize);
        c_ChangingSize = StartCoroutine(ChangingSite(CurrentSite));
    }

    public bool IsSameSite(SiteInfo siteA, SiteInfo siteB)
    {
        // Sites are compared field by field, so separate SiteInfo values with equal size, distance
        // and lock-on count count as the same.
        if (siteA.Size == siteB.Size && siteA.Distance == siteB.Distance && siteA.MaxLockOn == siteB.MaxLockOn) return true;
        else return false;
    }

    IEnumerator ChangingSite(SiteInfo newSite)
    {
        Vector2 rd = myRect.sizeDelta;
        float elapsed = 0;
        while (elapsed <= 1f)
        {
            elapsed += Time.deltaTime * 2f;
            if (elapsed > 1f) elapsed = 1f;
            // Each frame lerps from the current size, not from a fixed start, with t rising by
            // twice deltaTime, so the motion eases out and ends exactly on target after about half
            // a second.
            Vector2 v2 = Vector2.Lerp(myRect.sizeDelta, newSite.Size, elapsed);
            myRect.sizeDelta = v2;

            if (elapsed >= 1f)
            {
                yield break;
            }
            yield return null;
        }
    }

    void Start()
    {
    }

    void Update()
    {
        ChangeLock();
    }

    public Dictionary<string, Enemy> GetLockedEnemys()
    {
        return LockedOnEnemys;
    }

    public void ChangeLock()
    {
        Dictionary<string, Enemy> LockingOn = SingletonMonoBehaviour<EnemyManager>.Ins.GetReachRayAndInDistanceEnmey(CurrentSite.Distance, CurrentSite.MaxLockOn);
        if (LockingOn.Count == 0)
        {
            // With nothing in range, every previously locked enemy is released.
            foreach (KeyValuePair<string, Enemy> kvp in LockedOnEnemys)
            {
                kvp.Value.LockOut();
            }
        }
        else
        {
            foreach (KeyValuePair<string, Enemy> kvp in LockedOnEnemys)
            {
                if (!LockingOn.ContainsKey(kvp.Key))
                {
                    kvp.Value.LockOut();
                }
            }
            foreach (KeyValuePair<string, Enemy> kvp in LockingOn)
            {
                // LockOn is called on every current enemy each frame, including those that were
                // already locked.
                kvp.Value.LockOn();
            }
        }
        LockedOnEnemys = LockingOn;
        ChangeColor(LockingOn.Count > 0);
    }

    public void ChangeColor(bool show)
    {
        // targetColor acts as the fade state: a fade starts only on a change between locked and
        // clear, so repeated calls with the same flag do nothing.
        if (!show && targetColor == LockOnColor)
        {
            if (c_ChangingColor != null) StopCoroutine(c_ChangingColor);
            targetColor = ClearColor;
            ChangingColor();
            c_ChangingColor = StartCoroutine(ChangingColor());
        }
        else if (show && targetColor == ClearColor)
        {
            if (c_ChangingColor != null) StopCoroutine(c_ChangingColor);
            targetColor = LockOnColor;
            ChangingColor();
            c_ChangingColor = StartCoroutine(ChangingColor());
        }
    }

    /// <summary>
    /// Uses the same eased lerp from the current colour as ChangingSite, finishing in about half a
    /// second.
    /// </summary>
    IEnumerator ChangingColor()
    {
        Color currentColor = myImage.color;
        float elapsed = 0;
        while (elapsed <= 1f)
        {
            elapsed += Time.deltaTime * 2f;
            if (elapsed > 1f) elapsed = 1f;
            Color c = Color.Lerp(myImage.color, targetColor, elapsed);
            myImage.color = c;

            if (elapsed >= 1f)
            {
                yield break;
            }
            yield return null;
        }
    }

    // 파라미터의 좌표 2개를 연결하는 무한line상의 점 중 p와 가장 가까운 점을 반환
    public Vector3 nearestPointOnLine3(Vector3 p1, Vector3 p2, Vector3 p, bool isSegment = true)
    {
        // p1 == p2 의 예외 처리
        Vector3 p1p2 = p2 - p1;
        if (p1p2.sqrMagnitude == 0) return p1;

        // 내적의 비율만을 구한다.
        // 즉, 실제 내적 값을 벡터 P1P2의 길이의 제곱으로 나눈다.
        var r = (p1p2.x * (p - p1).x + 
            p1p2.y * (p - p1).y + 
            p1p2.z * (p - p1).z) / p1p2.sqrMagnitude;

        // 네 번째 인자로 isSegment를 넘겨주었고 그 값이 true일 때만
        // 아래의 예외 처리를 수행한다       
        if (isSegment)
        {
            // r의 범위가 0 미만이면 p1이 가장 가까운 점
            if (r < 0) return p1;

            // r의 범위가 1 초과이면 p2가 가장 가까운 점
            if (r > 1f) return p2;
        }
        // x and z come from the line at ratio r, but y is taken from p, e.g. p1 (0,0,0), p2
        // (10,0,0) and p (4,5,3) give r 0.4 and return (4,5,0).
        Vector3 temp = new Vector3((1 - r) * p1.x + r * p2.x, p.y, (1 - r) * p1.z + r * p2.z);
        return temp; // 연산 결과가 반영된 가장 가까운 점

    }
}

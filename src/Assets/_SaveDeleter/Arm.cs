/*
 * Base class for a carried weapon. Initialize loads the weapon's stats from its saved level,
 * registers it with ItemManager and labels it with that level. Update advances the fire timer and
 * despawns the weapon when it lies far away and is not in use. TapThis equips it, LetGo drops it
 * back into the world, and HitEvent damages whatever the sight has locked. The empty input hooks
 * are overridden by each weapon type.
 */
using System.Collections.Generic;
using UnityEngine;

public class Arm : Thing
{
    public UpdateInterval FireInterval;
    public float AttackPower = 10f;//攻撃力
    public float UsePower = 10000f;

    public ItemType itemType;
    [HideInInspector] public Rigidbody rigid;
    [HideInInspector] public Collider col;
    public Transform RigntHandPoint;
    public Transform LeftIKTransform;
    public UIType uiType;
    public SiteInfo UsuallySite;//照準のサイズ
    public SiteInfo AmingSite;//エイム時照準のサイズ
    [HideInInspector] public MeshRenderer meshRenderer;

    /// <summary>
    /// Paces the despawn check in Update through IsTimeHasCome, so the distance test is not run on
    /// every frame.
    /// </summary>
    public UpdateInterval RemoveInterval = new UpdateInterval(1f, 0f);
    public override void Initialize()
    {
        //初期化を行う
        rigid = GetComponent<Rigidbody>();
        col = GetComponent<Collider>();
        // itemType must already be set, because it picks both the saved level and the stats;
        // subclasses assign it before calling this method.
        int level = SaveDataManager.GetSaveData().ItemLevel[itemType];
        Item item = ItemDefine.Ins.GetItemConsiderLevel(itemType, level);
        SetItemPerformance(item);
        nameLevel = level.ToString();
        ItemManager.Ins.AddArm(this);
        base.Initialize();
        // Level 3, for example, appends " Lv3", and ChangeLang then redraws the label.
        langText.suf = " Lv" + nameLevel;
        langText.ChangeLang();
    }

    public void SetItemPerformance(Item item)
    {
        //item.Lvに応じてデータを最適化する
        UsuallySite = new SiteInfo(new Vector2(item.AimX, item.AimY), item.Range, (int)item.LockOn);
        // Aiming doubles the sight size and adds half to the range. For example, AimX 0.1, AimY
        // 0.2 and Range 100 become (0.2, 0.4) and 150.
        AmingSite = new SiteInfo(new Vector2(item.AimX * 2f, item.AimY * 2f), item.Range * 1.5f, (int)item.LockOn);
        UsePower = item.Power;
        // UsePower is used by the subclasses' fire code, and AttackPower by HitEvent.
        AttackPower = item.Power;
        // Rebuilding the interval restarts its elapsed time whenever the stats are reapplied.
        FireInterval = new UpdateInterval(item.Interval, 0f);
    }

    public override void Update()
    {
        //時間加算
        FireInterval.elapsed += Time.deltaTime;
        base.Update();

        if (RemoveInterval.IsTimeHasCome(Time.deltaTime))
        {
            // The weapon is removed from ItemManager before the object is destroyed, so the
            // manager's list does not keep a dead reference.
            if (DistanceWIthDavid > 100f && DavidController.Ins.currentVehicle != this)
            {
                ItemManager.Ins.RemoveArm(this);
                Destroy(gameObject);
            }
        }
    }

    public override void TapThis()
    {
        //照準を更新する
        ArmManager.Ins.Take(this);
        SiteManager.Ins.SetSite(UsuallySite);
    }

    public virtual void InputAim(bool value)
    {
        //エイム入力
    }
    public virtual void HoldingAim()
    {
        //エイム長押し
    }

    public virtual void InputFire(bool value)
    {
        //発射入力
    }
    
    public virtual void HoldingFire()
    {
        //発射長押し
    }
    
    public virtual void InputAttack(bool value)
    {
        //攻撃入力
    }
    
    public virtual void HoldingAttack()
    {
        //攻撃長押し
    }
    
    public virtual void Threw()
    {
    }
    
    public virtual void LetGo()
    {
        //操作を解除する
        InputProxy.Ins.Clear();
        // Parenting it under the Arms container and turning physics and the collider back on lets
        // the dropped weapon fall freely.
        transform.SetParent(Arms.Ins.transform);
        rigid.isKinematic = false;
        col.enabled = true;
        ShowMesh();
        SiteManager.Ins.ClearSize();
    }
    
    public virtual void HitEvent()
    {
        //ぶつかったら実行

        //ぶつかった敵を取得してダメージ系処理
        Dictionary<string, Enemy> dic = SiteManager.Ins.GetLockedEnemys();
        // A null dictionary means nothing is locked. Each locked enemy is pushed directly away
        // from the weapon with a knockback vector of length 10.
        if (dic != null)
        {
            foreach (KeyValuePair<string, Enemy> item in dic)
            {
                Vector3 a = item.Value.transform.position - this.transform.position;
                a.Normalize();
                item.Value.GetDamage(AttackPower, a * 10f);
            }
        }
    }

    public void ShowMesh(bool ShowMesh = true)
    {
        // The first MeshRenderer found among the children is cached on the first call and reused
        // after that.
        meshRenderer = meshRenderer != null ? meshRenderer : GetComponentInChildren<MeshRenderer>();
        meshRenderer.enabled = ShowMesh;
    }
}

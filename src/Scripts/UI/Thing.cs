/*
 * Base for world objects registered with ThingManager. Initialize gives the object a new GUID id,
 * resets distances and durability, queues it with ThingManager and creates its canvas UI. The UI
 * is an InfoText label and, for types other than Null, a TakeImage whose pointer-down calls the
 * overridable TapThis. ThingManager's coroutine writes the distance, InCamera, InSite and ReachRay
 * fields. Update reads them each frame to show, hide and place the UI at ShowInfoPos's screen
 * position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Events;

public abstract class Thing : MonoBehaviour
{
    public ThingType thingType;
    public string OriginName, LocalizedName;
    public Text InfoText;
    public Image TakeImage;
    public Transform ShowInfoPos;
    public bool Initialized = false;
    /// <summary>
    /// Written by ThingManager's coroutine on each pass.
    /// </summary>
    public float DistanceWIthDavid, DistanceWIthLeapCamera;
    public bool ReachRay;
    public bool InSite;
    public bool InCamera;
    public LangText langText;
    public string nameLevel = string.Empty;
    public string ThingId = string.Empty;
    public float MaxDurability = 100f, Durability = 100f;
    /// <summary>
    /// Sample points used for the camera, sight and raycast checks; with an empty list the thing is
    /// never marked InCamera.
    /// </summary>
    public List<Transform> InSitePosList = new List<Transform>();
    public List<Vector3> InSitePosListViewPoint = new List<Vector3>();

    public virtual void Initialize()
    {
        DistanceWIthDavid = 10;
        DistanceWIthLeapCamera = 10;
        // The id is the ThingManager dictionary key, and a new one is generated on every call.
        ThingId = System.Guid.NewGuid().ToString();
        MaxDurability = 100f;
        Durability = 100f;
        // Registration is queued, so the thing enters ThingManager.Things only when the current
        // pass ends.
        SingletonMonoBehaviour<ThingManager>.Ins.AddThing(this);
        InitializeInfo();
    }

    public void InitializeInfo()
    {
        InfoText = Instantiate(SingletonMonoBehaviour<PrefabManager>.Ins.InfoText, SingletonMonoBehaviour<InfoCanvas>.Ins.transform).GetComponent<Text>();
        InfoText.transform.SetParent(SingletonMonoBehaviour<InfoCanvas>.Ins.transform);
        // The label goes first among the canvas children and the take image goes last, so the
        // image draws above other canvas elements.
        InfoText.transform.SetAsFirstSibling();
        InfoText.transform.localScale = Vector3.one;
        // Requires a LangText on this object, because the next line dereferences it.
        langText = GetComponent<LangText>();
        langText.targetText = InfoText;
        langText.ChangeLang();

        if (thingType != ThingType.Null)
        {
            TakeImage = Instantiate(SingletonMonoBehaviour<PrefabManager>.Ins.TakeImage, SingletonMonoBehaviour<InfoCanvas>.Ins.transform).GetComponent<Image>();
            TakeImage.transform.SetParent(SingletonMonoBehaviour<InfoCanvas>.Ins.transform);
            TakeImage.transform.SetAsLastSibling();
            TakeImage.transform.localScale = Vector3.one;
            // Reuses an existing EventTrigger or adds one, and replaces its entry list, so exactly
            // one PointerDown entry remains.
            EventTrigger trigger = TakeImage.GetComponent<EventTrigger>() ?? TakeImage.gameObject.AddComponent<EventTrigger>();
            trigger.triggers = new List<EventTrigger.Entry>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            entry.callback.AddListener((x) =>
            {
                TapThis();
            });
            trigger.triggers.Add(entry);
        }
    }

    public virtual void TapThis()
    {
    }

    public virtual void Update()
    {
        if (thingType == ThingType.Null)
        {
            if (InSite)
            {
                if (!InfoText.gameObject.activeSelf) InfoText.gameObject.SetActive(true);
                InfoText.enabled = true;
                Vector3 screenPos = SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.WorldToScreenPoint(ShowInfoPos.position);
                InfoText.transform.position = screenPos;
            }
            else
            {
                if (InfoText.gameObject.activeSelf) InfoText.gameObject.SetActive(false);
            }
        }
        // The currently held arm and the vehicle in use hide both UI elements and skip the rest of
        // the update.
        if (thingType == ThingType.Arm && SingletonMonoBehaviour<ArmManager>.Ins.currentArm == this)
        {
            if (InfoText.gameObject.activeSelf) InfoText.gameObject.SetActive(false);
            if (TakeImage.gameObject.activeSelf) TakeImage.gameObject.SetActive(false);
            return;
        }
        if (thingType == ThingType.Vehicle && SingletonMonoBehaviour<DavidController>.Ins.currentVehicle == this)
        {
            if (InfoText.gameObject.activeSelf) InfoText.gameObject.SetActive(false);
            if (TakeImage.gameObject.activeSelf) TakeImage.gameObject.SetActive(false);
            return;
        }
        if (thingType == ThingType.Vehicle || thingType == ThingType.Arm)
        {
            if (InCamera)
            {
                // The label shows within 18 units of the player and the take image within 12, e.g.
                // at 15 the label is shown and the image is hidden.
                if (DistanceWIthDavid < 18f)
                {
                    if (!InfoText.gameObject.activeSelf) InfoText.gameObject.SetActive(true);
                    Vector3 screenPos = SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.WorldToScreenPoint(ShowInfoPos.position);
                    InfoText.transform.position = screenPos;

                    if (DistanceWIthDavid < 12f)
                    {
                        if (!TakeImage.gameObject.activeSelf) TakeImage.gameObject.SetActive(true);
                        TakeImage.transform.position = screenPos;
                    }
                    else
                    {
                        if (TakeImage.gameObject.activeSelf) TakeImage.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (InfoText.gameObject.activeSelf) InfoText.gameObject.SetActive(false);
                }
            }
            else
            {

                if (InfoText.gameObject.activeSelf) InfoText.gameObject.SetActive(false);
                if (TakeImage.gameObject.activeSelf) TakeImage.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateInfo()
    {
    }

    #region 체력 관련

    /// <summary>
    /// 내구도를 증감시킵니다. 0 이하면 true를 반환합니다.
    /// </summary>
    public bool ChangeDurability(float value)
    {
        // Example: Durability 30 with value -50 clamps to 0 and returns true, while 50 with +80
        // caps at MaxDurability and returns false.
        Durability += value;
        if (Durability <= 0)
        {
            Durability = 0;
            return true;
        }
        if (Durability > MaxDurability)
        {
            Durability = MaxDurability;
        }
        return false;
    }

    #endregion

    /// <summary>
    /// The UI is parented under InfoCanvas rather than this object, so it must be destroyed
    /// explicitly.
    /// </summary>
    public void OnDestroy()
    {
        if(InfoText) Destroy(InfoText.gameObject); 
        if(TakeImage) Destroy(TakeImage.gameObject);
    }
}

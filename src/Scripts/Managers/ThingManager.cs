/*
 * Keeps every registered Thing in a dictionary keyed by ThingId and runs an endless coroutine,
 * started in Start, that refreshes each thing's distances, on-camera flag and, for enemies,
 * whether one of its sample points lies inside the on-screen sight rectangle. Enemies inside the
 * sight then get raycast line-of-sight checks from the camera. AddThing and RemoveThing only queue
 * work, and SyncEnemys applies the queues after both loops over the dictionary have finished. Work
 * is spread over frames: the coroutine yields after every 31 things and after each in-sight enemy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ThingManager : SingletonMonoBehaviour<ThingManager>
{
    public RectTransform SiteLeftBottom, SiteRightTop;
    /// <summary>
    /// Pending registrations and removals, drained in order by SyncEnemys at the end of each
    /// coroutine pass.
    /// </summary>
    private Queue<Thing> AddQueueThings = new Queue<Thing>();
    private Queue<Thing> RemoveQueueThings = new Queue<Thing>();
    public Dictionary<string, Thing> Things = new Dictionary<string, Thing>();

    void Start()
    {
        StartCoroutine(CheckOneByOne());
    }

    public void AddThing(Thing thing)
    {
        AddQueueThings.Enqueue(thing);
    }

    public void RemoveThing(Thing thing)
    {
        RemoveQueueThings.Enqueue(thing);
    }

    private void SyncEnemys()
    {
        while (AddQueueThings.Count > 0)
        {
            Thing thing = AddQueueThings.Dequeue();
            // The indexer overwrites an existing entry with the same id instead of throwing on a
            // duplicate.
            Things[thing.ThingId] = thing;
        }
        while (RemoveQueueThings.Count > 0)
        {
            Thing thing = RemoveQueueThings.Dequeue();
            Things.ContainsKey(thing.ThingId);
            Things.Remove(thing.ThingId);
            // Destroying the game object also runs Thing.OnDestroy, which removes that thing's
            // canvas UI.
            Destroy(thing.gameObject);
        }
    }

    private IEnumerator CheckOneByOne()
    {
        while (true)
        {
            int FrameProcessCount = 0;


            // Sight rectangle corners are converted from screen to 0..1 viewport space and are
            // recomputed at each mid-loop yield, so they match the frame on which the loop
            // resumes.
            Vector3 vpMin = SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.ScreenToViewportPoint(SiteLeftBottom.position);
            Vector3 vpMax = SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.ScreenToViewportPoint(SiteRightTop.position);
            foreach (var item in Things)
            {
                if (item.Value == null) continue; // 신 로딩시 모든 에너미가 사라지므로 오브젝트 파괴시 처리
                Thing thing = item.Value;
                Vector3 pos = thing.transform.position;
                thing.DistanceWIthDavid = SingletonMonoBehaviour<DavidController>.Ins.GetDistance(thing.transform.position);
                thing.DistanceWIthLeapCamera = SingletonMonoBehaviour<LerpCamera>.Ins.GetDistance(thing.transform.position);

                //Check InCamera
                thing.InCamera = false;
                foreach (Transform t in thing.InSitePosList)
                {
                    if (CheckInCamera(SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.WorldToViewportPoint(t.position)))
                    {
                        thing.InCamera = true; break;
                    }
                }

                //Check InSite
                thing.InSite = false;
                // InSite is evaluated only for on-camera enemies, so every other type keeps InSite
                // false.
                if (thing.InCamera && thing.thingType == ThingType.Enemy)
                {
                    foreach (Transform t in thing.InSitePosList)
                    {
                        if (CheckInSite(SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.WorldToViewportPoint(t.position), vpMin, vpMax))
                        {
                            thing.InSite = true; break;
                        }
                    }
                }

                // The yield fires when the count passes 30, which is after every 31st thing, and
                // then the count starts again from 0.
                FrameProcessCount++;
                if (FrameProcessCount > 30)
                {
                    FrameProcessCount = 0;
                    vpMin = SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.ScreenToViewportPoint(SiteLeftBottom.position);
                    vpMax = SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.ScreenToViewportPoint(SiteRightTop.position);
                    yield return null;
                }
            }


            //Check Line of Sight of Enemy
            Vector3 rayOrigin = SingletonMonoBehaviour<LerpCamera>.Ins.transform.position;
            // Ray length is the site's distance plus the player-to-camera gap, e.g. a site
            // distance of 20 with the player 5 units from the camera gives 25.
            float rayDistance = SingletonMonoBehaviour<SiteManager>.Ins.CurrentSite.Distance +
                Vector3.Distance(SingletonMonoBehaviour<DavidController>.Ins.transform.position, SingletonMonoBehaviour<LerpCamera>.Ins.transform.position);

            foreach (var item in (from o in Things where o.Value.thingType == ThingType.Enemy select o))
            {
                Thing enemy = item.Value;
                if (enemy.InSite)
                {
                    enemy.ReachRay = false;
                    foreach (Transform t in enemy.InSitePosList)
                    {
                        Ray ray = new Ray(rayOrigin, t.position - rayOrigin);
                        Debug.DrawRay(rayOrigin, t.position - rayOrigin, Color.red);
                        RaycastHit hit;
                        // A ray counts only when the nearest collider it hits belongs to the
                        // enemy's own game object, so anything in between blocks it.
                        if (Physics.Raycast(ray, out hit, rayDistance))
                        {
                            if (hit.collider.gameObject == enemy.gameObject)
                            {
                                enemy.ReachRay = true;
                                continue;
                            }
                        }
                    }
                    // Yields after each in-sight enemy, which limits raycasting to one enemy per
                    // frame.
                    yield return null;
                }
                else
                {
                    item.Value.ReachRay = false;
                }
            }
            SyncEnemys();
            yield return null;
        }

    }

    /// <summary>
    /// Accepts viewport x and y in 0..1 with z not behind the camera, all widened by margin, e.g. a
    /// margin of 0.1 accepts x from -0.1 to 1.1.
    /// </summary>
    public bool CheckInCamera(Vector3 viewPoint, float margin = 0f)
    {
        if (viewPoint.z < 0f - margin || viewPoint.x < 0f - margin || viewPoint.x > 1f + margin || viewPoint.y < 0f - margin || viewPoint.y > 1f + margin) return false;
        else return true;
    }

    /// <summary>
    /// Viewport z is in world units from the camera, so points closer than 3 units are rejected; x
    /// and y must lie within vpMin..vpMax widened by margin, e.g. with vpMin.x 0.3 and vpMax.x 0.7,
    /// x 0.75 fails at margin 0.
    /// </summary>
    public bool CheckInSite(Vector3 viewPoint, Vector3 vpMin, Vector3 vpMax, float margin = 0f)
    {
        if (viewPoint.z < 3f || vpMin.x > viewPoint.x + margin || vpMax.x < viewPoint.x - margin || vpMin.y > viewPoint.y + margin || vpMax.y < viewPoint.y - margin) return false;
        else return true;
    }

    public void Update()
    {

    }
}

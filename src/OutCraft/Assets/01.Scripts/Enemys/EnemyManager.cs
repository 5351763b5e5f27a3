/*
 * Keeps the live enemies keyed by ThingId and answers queries for the spawner and for targeting.
 * It can return the enemy farthest from David, the nearest one in sight, or up to a count of
 * enemies within a range, sorted nearest first. Enemy adds itself on Initialize and removes itself
 * through RemoveEnemy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
{
    public Dictionary<string, Enemy> Enemys = new Dictionary<string, Enemy>();

    public void AddEnemy(Enemy enemy)
    {
        Enemys[enemy.ThingId] = enemy;
    }

    /// <summary>
    /// Removing an enemy that is not registered does nothing.
    /// </summary>
    public void RemoveEnemy(Enemy enemy)
    {
        if (Enemys.ContainsKey(enemy.ThingId))
        {
            Enemys.Remove(enemy.ThingId);
        }
    }

    public Enemy GetFarestEnmey()
    {
        // Returns null when no enemies are registered.
        return Enemys.Values.OrderByDescending(o => o.DistanceWIthDavid).FirstOrDefault();
    }

    public Enemy GetInSiteAndNearestEnmey()
    {
        return Enemys.Values.Where(o => o.InSite).OrderBy(o => o.DistanceWIthDavid).FirstOrDefault();
    }

    /// <summary>
    /// Measures from the given position rather than from David. Results are nearest first, at most
    /// takeCount, and empty when nothing matches.
    /// </summary>
    public Dictionary<string, Enemy> GetInDistanceEnmey(Vector3 pos, float distance, int takeCount)
    {
        return Enemys.Values.Where(o => Vector3.Distance(pos, o.transform.position) <= distance).OrderBy(o => Vector3.Distance(pos, o.transform.position)).Take(takeCount).ToDictionary(k => k.ThingId, v => v);
    }

    public Dictionary<string, Enemy> GetInSiteAndNearestEnmey(int takeCount)
    {
        return Enemys.Values.Where(o => o.InSite).OrderBy(o => o.DistanceWIthDavid).Take(takeCount).ToDictionary(k => k.ThingId, v => v);
    }

    public Dictionary<string, Enemy> GetInSiteAndInDistanceEnmey(float distance, int takeCount)
    {
        return Enemys.Values.Where(o => o.InSite && o.DistanceWIthDavid <= distance).OrderBy(o => o.DistanceWIthDavid).Take(takeCount).ToDictionary(k => k.ThingId, v => v);
    }

    /// <summary>
    /// ReachRay starts false for every enemy, set in Enemy.Initialize.
    /// </summary>
    public Dictionary<string, Enemy> GetReachRayAndInDistanceEnmey(float distance, int takeCount)
    {
        return Enemys.Values.Where(o => o.ReachRay && o.DistanceWIthDavid <= distance).OrderBy(o => o.DistanceWIthDavid).Take(takeCount).ToDictionary(k => k.ThingId, v => v);
    }

    public void Update()
    {
    }
}

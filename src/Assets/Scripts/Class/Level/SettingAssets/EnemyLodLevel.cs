/*
 * Turns the quality setting into a mesh level index and pushes it to every ShareAnim under
 * ShareAnimHolder and to each enemy's animation in EnemyManager. The setting is then recorded with
 * SettingManager.
 */
using UnityEngine;

public class EnemyLodLevel : SettingGroup<EnemyLodLevel>
{
    
    public int level = 1;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Apply()
    {
        // Resetting to 0 first means a type with no case, such as Full, gets the same index as
        // High. Low maps to 2 and Middle to 1.
        level = 0;

        switch (currentSettingType)
        {
            case SettingType.Low:
                level = 2;
                break;
            case SettingType.Middle:
                level = 1;
                break;
            case SettingType.High:
                level = 0;
                break;
            default:
                break;
        }

        var anims = ShareAnimHolder.Ins.transform.GetComponentsInChildren<ShareAnim>();
        foreach (var v in anims)
            v.ChangeLodLevel(level);


        var enemys = EnemyManager.Ins.Enemys;
        foreach(var v in enemys)
            v.Value.enemyAnim.ChangeLodLevel(level);

        SettingManager.Ins.ChangedSetting(settingGroupType, currentSettingType);
    }
}

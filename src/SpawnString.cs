using UnityEngine;
using PathologicalGames;

/// <summary>
/// Names of the pooled prefabs in PoolManager.TilePool.
/// </summary>
public enum SpawnStringType
{
    TileRow,
    LongTileSoundSpot,
    ClickBonusTileEffect
}

public static class SpawnString
{
    /// <summary>
    /// A TileRow comes parented under GameManager's tileRowContainer.
    /// </summary>
    public static GameObject Spawn(SpawnStringType type)
    {
        var obj = PoolManager.TilePool.Spawn(type.ToString()).gameObject;

        if (type == SpawnStringType.TileRow)
            obj.transform.SetParent(MonoSingleton<GameManager>.Inst.tileRowContainer, false);

        return obj;
    }

    public static void Despawn(GameObject obj)
    {
        PoolManager.TilePool.Despawn(obj.transform);
    }
}

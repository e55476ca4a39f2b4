/*
 * Subclass of PetEnemyData that adds no fields or behavior, only a distinct type.
 */
using UnityEngine;
using GameTables;

public class PetEnemyBossData : PetEnemyData {
    public PetEnemyBossData()
    {
    }
}

namespace ClashOfClickers.Pooling
{
    /// <summary>
    /// Every kind of pooled object. PoolManager keys one parent per name by (PoolObjType)i, so the
    /// values run 0..N-1 in declaration order, and AllyA..EnemyC stay consecutive (IsUnitPoolType).
    /// The names also serve as pond mask keys through ToString.
    /// </summary>
    public enum PoolObjType
    {
        None,

        // Battle units
        AllyA,
        AllyB,
        AllyC,
        EnemyA,
        EnemyB,
        EnemyC,

        // Builder units
        BuilderAllyA,
        BuilderAllyB,
        BuilderAllyC,
        BuilderCrow,
        Villager,

        // Battle FX
        BattleFXFight,
        BattleBattleDead,
        BattleHeroDead,
        BattleHeroDamageAlly,
        BattleHeroDamageEnemy,

        // Builder FX
        BuilderFXBoard,

        // Power-up FX
        HealingFX,
        HealingFXEnemy,
        HealingPondFXAlly,
        MeteorFX,
        MeteorFXAlly,
        MeteorFXEnemy,
        PondFXAlly,
        PondFXEnemy,
        ResurrectFXAlly,
        ResurrectFXEnemy,
        ResurrectSpawnPointFX,

        // Notifications
        NotificationElementText,
        NotificationElementOrb,
        NotificationElementOrbBig,
        NotificationElementSmallOrb,
        NotificationElementC2Big,
        NotificationElementBuildingPowerGood,
        NotificationElementBuildingPowerBad,

        // Touch FX
        TapFX
    }
}

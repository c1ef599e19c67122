/*
 * An enemy slot whose type, level and rank come from the enemy document for the user's current
 * stage, looked up by hero id. The lookup happens only when a real id (not -1) is set.
 */
using TaldeNor.DesignPatterns;
using UnityEngine;

/// <summary>
/// Derived class specific for enemies
/// </summary>
public class HeroDeckEnemy : HeroDeck
{
    private int _level;
    private int _rank;

    public HeroDeckEnemy()
    {
        SetHero(-1);
    }

    public bool IsAlive { get; set; }

    public int Rank { get { return _rank; } }
    public int Level { get { return _level; } }

    public override void SetHero(int heroId)
    {
        base.SetHero(heroId);
        // A newly set hero starts not alive, and the flag is set separately.
        IsAlive = false;
        if(heroId != -1)
        {
            SetType();
            SetRank();
        }
    }

    /// <summary>
    /// Sets the type directly, without the stage document.
    /// </summary>
    public void SetType(int type)
    {
        _heroType = type;
    }

    protected override void SetType()
    {
        ClashOfClickers.Documents.DocEnemyHeroes enemyConfiguration = Singleton<EconomyManager>.Instance.GetDocEnemyHeroes(Singleton<ClashOfClickers.Managers.UserManager>.Instance.Stage);
        // An id past the Heroes list leaves the previous type unchanged.
        if (HeroId < enemyConfiguration.Heroes.Length)
        {
            _heroType = enemyConfiguration.Heroes[HeroId];
        }
    }

    private void SetRank()
    {
        ClashOfClickers.Documents.DocEnemyHeroes enemyConfiguration = Singleton<EconomyManager>.Instance.GetDocEnemyHeroes(Singleton<ClashOfClickers.Managers.UserManager>.Instance.Stage);
        _level = 0;
        _rank = 0;

        // Ids past the Level list take the last level and last rank. Within the list, the id is
        // clamped into Ranks. For example, id 5 with 3 levels gets Level[2].
        if (HeroId < enemyConfiguration.Level.Length)
        {
            _level = enemyConfiguration.Level[HeroId];
            _rank = enemyConfiguration.Ranks[Mathf.Clamp(HeroId, 0, enemyConfiguration.Ranks.Length - 1)];
        }
        else
        {
            _level = enemyConfiguration.Level[enemyConfiguration.Level.Length - 1];
            _rank = enemyConfiguration.Ranks[enemyConfiguration.Ranks.Length - 1];
        }
    }
}

using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

/// <summary>
/// Derived class specific for the player
/// </summary>
public class HeroDeckPlayer : HeroDeck 
{
    public HeroDeckPlayer() 
    {
        SetHero(-1);
    }

    /// <summary>
    /// The parameterless base constructor runs first and calls SetHero(-1). SetHero(heroID) then
    /// runs.
    /// </summary>
    public HeroDeckPlayer(int heroID, bool isInBattle = false) 
    {
        SetHero(heroID);
    }

    public bool IsAlive
    {
        get
        {
            // A negative id is an empty slot and reports not alive.
            if (HeroId < 0)
            {
                return false;
            }

            return Singleton<UserManager>.Instance.GetAllyHeroDataById(HeroId).IsAlive;
        }
    }

    public int Rank
    {
        get
        {
            // An empty slot or an id with no ally hero data gives rank 0. Ids are not positions:
            // they keep growing while merged heroes leave the data.
            if (HeroId < 0 || Singleton<UserManager>.Instance.GetAllyHeroDataById(HeroId) == null)
            {
                return 0;
            }

            return Singleton<UserManager>.Instance.GetAllyHeroDataById(HeroId).Rank;
        }
    }

    public override void SetHero(int heroId)
    {
        base.SetHero(heroId);
        // The type is looked up only for a real hero. -1 keeps the previous _heroType.
        if (heroId != -1)
        {
            SetType();
        }
    }

    protected override void SetType()
    {
        // The type is stored as an int taken from the ally hero data.
        _heroType = (int)Singleton<UserManager>.Instance.GetAllyHeroDataById(_heroId).Type;
    }
}

/// <summary>
/// Base class for each hero in Team.
/// </summary>
public abstract class HeroDeck 
{
    protected int _heroId = -1;
    protected int _heroType = -1;

	public HeroDeck () 
	{
        // SetHero is virtual, so a derived class's override runs even from this base constructor.
        SetHero(-1);
    }
    
    public HeroDeck(int heroID, bool isInBattle)
    {
        SetHero(heroID);
        // This is set after SetHero because SetHero resets IsInBattle to false.
        IsInBattle = isInBattle;
    }

    public int HeroId
    {
        get { return _heroId; }
    }

    public int HeroType
    {
        get { return _heroType; }
    }
    public bool IsInBattle { get; set; }

    public virtual void SetHero(int heroId)
    {
        _heroId = heroId;
        IsInBattle = false;
    }

    protected abstract void SetType();
}

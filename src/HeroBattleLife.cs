/*
 * Attaches a life bar, built from a prefab, above a hero and updates it. Awake instantiates the
 * bar as a child, finds its fill and number canvas by child name, and hides the number. UpdateBar
 * scales the fill horizontally. UpdateNumber shows the level on a background tinted by rank.
 */
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;

public class HeroBattleLife : MonoBehaviour
{
    
    [SerializeField]
    private GameObject _lifeBar;

    private Transform _canvasNumber;
    private GameObject _deckNumber;
    private Image _deckNumberBackGround;

    private Transform _lifeBarBack;
    private Transform _lifeBarFore;

    private Vector3 _aux;

    private void Awake()
    {
        //Life
        if (_lifeBar != null)
        {
            // The prefab must contain children named LifeBarFore and CanvasNumber, and
            // CanvasNumber must contain Text and Circle. Otherwise Find returns null and the lines
            // below fail.
            _lifeBarBack = Instantiate(_lifeBar).transform;
            _lifeBarBack.parent = transform;
            _aux = _lifeBarBack.localPosition;
            _aux.x = 0;
            // Places the bar 2 units above and 1 unit in front of the hero in local space.
            _aux.y = 2f;
            _aux.z = -1;
            _lifeBarBack.localPosition = _aux;

            _lifeBarFore = _lifeBarBack.Find("LifeBarFore");
            _canvasNumber = _lifeBarBack.Find("CanvasNumber");
            _deckNumber = _canvasNumber.Find("Text").gameObject;
            _deckNumberBackGround = _canvasNumber.Find("Circle").GetComponent<Image>();

            _canvasNumber.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// The fill's x scale is the life ratio: 30 of 120 gives 0.25. Negative ratios clamp to 0, but
    /// values above 1 are not clamped. A maxLife of zero or less leaves the bar untouched.
    /// </summary>
    public void UpdateBar(float currentLife, float maxLife)
    {
        if (_lifeBarFore != null && maxLife > 0)
        {
            _aux = _lifeBarFore.localScale;
            _aux.x = (float)currentLife / maxLife;
            if (_aux.x < 0)
                _aux.x = 0;
            _lifeBarFore.localScale = _aux;
        }
    }

    /// <summary>
    /// This relies on Awake having built the bar, so _lifeBar must be assigned in the inspector.
    /// </summary>
    public void UpdateNumber(int heroLevel, int heroRank)
    {
        _canvasNumber.gameObject.SetActive(true);
        _deckNumber.GetComponent<Text>().text = heroLevel.ToString();
        _deckNumberBackGround.color = HeroAssetsManager.Instance.GetHeroBackgroundColorFor(heroRank);
    }

         
}

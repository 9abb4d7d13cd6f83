/*
 * Shows a combo counter badge: SetNumber hides it for counts of one or less, otherwise shows the
 * count capped at 99 and tints the panel from a four-step colour table, while SetSkillEffect
 * spawns a short-lived effect as a child of the badge.
 */
using UnityEngine;
using Circle.Data.UnitMaster;
using UnityEngine.UI;

namespace Circle.MainGame
{
  public class Combo : MonoBehaviour
  {
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private GameObject number;

    /// <summary>
    /// Thresholds paired by index with colorTable; a count takes the colour of the highest
    /// threshold it strictly exceeds.
    /// </summary>
    private int[] colorChangeCount =
    {
      0,
      5,
      10,
      15,
    };

    private Color[] colorTable =
    {
      new Color32(104, 223, 255, 255),
      new Color32(111, 215, 96, 255),
      new Color32(226, 216, 000, 255),
      new Color32(255, 81, 4, 255),
    };

    public void SetNumber(int num)
    {
      if (num <= 1)
      {
        number.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        gameObject.SetActive(false);
        return;
      }
      else if (num > 99)
      {
        num = 99;
      }

      number.GetComponent<TMPro.TextMeshProUGUI>().text = num.ToString();
      gameObject.SetActive(true);

      // Scanning from the top threshold down picks the highest band: 7 fails 15 and 10 but passes
      // 5, so it gets colorTable[1], while 5 passes only 0 and gets colorTable[0].
      for (int i = colorChangeCount.Length - 1; i >= 0; --i)
      {
        if (num > colorChangeCount[i])
        {
          panel.GetComponent<Image>().color = colorTable[i];
          break;
        }
      }
    }

    // Use this for initialization
    void Start()
    {
      number.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
      gameObject.SetActive(false);
    }

    public void SetSkillEffect(SkillEffect id)
    {
      GameObject effect = null;

      switch (id)
      {
        case SkillEffect.ComboPlus:
          effect = Instantiate(SingletonMonoBehaviour<MainGame>.Instance.BattleImageData.SkillEffectComboPlus);
          break;

        default:
          break;
      }

      if (effect != null)
      {
        // Parented to the badge so it shows at a fixed offset just below it; the effect is removed
        // after three seconds.
        effect.transform.SetParent(transform);
        effect.transform.localScale = Vector3.one;
        effect.transform.localPosition = new Vector2(0f, -30f);
        Destroy(effect, 3f);
      }
    }
  }
}

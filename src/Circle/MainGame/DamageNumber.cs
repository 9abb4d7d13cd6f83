/*
 * Pops up a damage figure: Disp picks font and material by element index and starts the text at
 * half the damage, then a DOTween sequence scales it in while counting up to the full value,
 * holds, and fades it while it drifts up 20 units before deactivating or destroying the object.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Circle.Data.BattleData;

namespace Circle.MainGame
{
  public class DamageNumber : MonoBehaviour
  {
    [SerializeField]
    private Font[] font;

    [SerializeField]
    private Material[] material;

    public void Disp(int damage, int element, Type size, bool destroy = false)
    {
      gameObject.SetActive(true);

      // Counting starts at half, so 300 first shows 150 and climbs to 300 over 0.2 seconds, with
      // the text rewritten on each update.
      int dispNum = damage / 2;

      Text tm = GetComponent<Text>();

      tm.font = font[element];
      tm.material = material[element];

      tm.text = dispNum.ToString();
    
      float scale = 1.0f;
      switch (size)
      {
        case Type.Small:
          scale = 0.6f;
          break;

        case Type.Normal:
          scale = 0.85f;
          break;

        case Type.Large:
          scale = 1.1f;
          break;

        // Any other size value falls back to the Large scale.
        default:
          scale = 1.1f;
          break;
      }

      transform.localScale = new Vector3(0.01f, 0.01f, 1.0f);

      DOTween.Sequence()
        .Append(DOTween.Sequence()
          .Append(transform.DOScale(scale, 0.5f).SetEase(Ease.OutElastic))
          .Join(tm.DOFade(1f, 0.5f))
          .Join(DOTween.To(() => dispNum, (x) => dispNum = x, damage, 0.2f).OnUpdate(() =>
          {
            tm.text = dispNum.ToString();
          }).SetEase(Ease.OutExpo)))
        .AppendInterval(0.2f)
        .Append(
          DOTween.Sequence()
            .Append(tm.DOFade(0f, 0.3f))
            .Join(transform.DOLocalMoveY(transform.localPosition.y + 20f, 0.3f))
        ).OnComplete(() => {
          gameObject.SetActive(false);

          if (destroy)
          {
            Destroy(gameObject);
          }
        });
    }
  }
}

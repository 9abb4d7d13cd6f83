/*
 * Plays one player's battle column: SetDeck builds a unit object and a unit image per deck entry,
 * and the StartBattle coroutine moves the column to its position slot's x, flies starLevel + 1
 * units in along curved paths with element trails, then either drops them or attacks with them
 * before calling onComplete. StartAttack turns a single unit into its image and spawns one attack
 * effect per entry in the battle data's attack list. Battle order maps to slots through
 * GetBattleUnitIndex, the same wrap rule as Deck but from a given start slot.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Circle.Data;
using Circle.Data.BattleData;
using UnityEngine.UI;
using Circle.Data.UnitMaster;

namespace Circle.MainGame
{
  public class DeckAttack : MonoBehaviour
  {
    /// <summary>
    /// Height for unit images, appear effects and attack effects, and the height attacking units
    /// rise to.
    /// </summary>
    private static float unitEffectPosY = 130f;

    /// <summary>
    /// Landing height by battle order: order 0 highest at 120, each later order 10 lower.
    /// </summary>
    private static float[] unitBattlePosY = 
    {
      120f,
      110f,
      100f,
       90f,
       80f,
       70f,
    };

    /// <summary>
    /// Column x by positionIndex; startPos holds the matching fly-in origin high above, on the
    /// opposite side in x.
    /// </summary>
    private static float[] posX =
    {
      -380f,
      -130f,
       130f,
       380f,
    };

    private static Vector3[] startPos =
    {
      new Vector3( 760f, 840f, 0f),
      new Vector3( 260f, 840f, 0f),
      new Vector3(-260f, 840f, 0f),
      new Vector3(-760f, 840f, 0f),
    };

    [SerializeField]
    private GameObject unitPrefab;

    [SerializeField]
    private GameObject unitImagePrefab;

    [SerializeField]
    private int positionIndex;

    [SerializeField]
    private int playerIndex;

    [SerializeField]
    private GameObject[] units;

    [SerializeField]
    private GameObject[] unitImage;

    [SerializeField]
    private GameObject attackEffect;

    [SerializeField]
    private BattleImageData battleImageData;

    public void SetDeck(int positionIndex, int playerIndex, int[] deck)
    {
      this.positionIndex = positionIndex;
      this.playerIndex = playerIndex;

      // Arrays are rebuilt at deck length, while SetPriority and the wrap rule expect six entries.
      units = new GameObject[deck.Length];
      unitImage = new GameObject[deck.Length];

      for (int i = 0; i < deck.Length; ++i)
      {
        var unit = Instantiate(unitPrefab);
        unit.transform.SetParent(transform);
        // Each new unit goes to first sibling, behind the images added after it.
        unit.transform.SetAsFirstSibling();
        unit.transform.localPosition = Vector3.zero;
        unit.transform.rotation = Quaternion.Euler(new Vector3(80, 0, 0));
        unit.transform.localScale = Vector3.one;
        unit.GetComponent<Unit>().Initialize(playerIndex, i, deck[i]);
        unit.name = string.Format("unit{0}", i);

        units[i] = unit;

        unitImage[i] = Instantiate(unitImagePrefab);
        unitImage[i].transform.SetParent(transform);
        unitImage[i].transform.localScale = Vector2.one;
        // Images wait at effect height, where StartAttack later reveals them.
        unitImage[i].transform.localPosition = new Vector2(0f, unitEffectPosY);
        unitImage[i].GetComponent<UnitImage>().SetImageAsync(deck[i]);
      }
    }

    public void SetCritical(QuizCritical critical)
    {
      SingletonMonoBehaviour<MainGame>.Instance.SetCritical(positionIndex, critical);
    }

    public IEnumerator StartBattle(QuizYesNo yesno, QuizCritical critical, int starLevel, int startIndex, int playerNum, System.Action onComplete)
    {
      // Only x is set from positionIndex; the column keeps its current y.
      Vector2 pos = transform.localPosition;
      pos.x = posX[positionIndex];
      transform.localPosition = pos;

      int num = starLevel + 1;

      for (int i = 0; i < units.Length; ++i)
      {
        int unitIndex = GetBattleUnitIndex(i, startIndex);

        // Only the first num units in battle order are shown; the others are deactivated for this
        // battle.
        if (i < num)
        {
          units[unitIndex].SetActive(true);
          units[unitIndex].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, unitBattlePosY[i + 6 - num]);
        }
        else
        {
          units[unitIndex].SetActive(false);
        }
      }

      for (int i = 0; i < num; ++i)
      {
        int unitIndex = GetBattleUnitIndex(i, startIndex);
        units[unitIndex].transform.localPosition = new Vector2(0f, 700f);
        units[unitIndex].transform.localScale = Vector3.one;

        unitImage[unitIndex].SetActive(false);
      }

      // Sized by slot count and indexed by slot, so it holds only the trails of units flying in
      // this battle.
      var tails = new GameObject[DeckAttack.unitBattlePosY.Length];
      var sequence = DOTween.Sequence();

      for (int i = 0; i < num; ++i)
      {
        int unitIndex = GetBattleUnitIndex(i, startIndex);

        var sp = startPos[positionIndex];
        // The start is shifted up to 500 either way from the slot origin, and the midpoint of
        // start and landing up to 300 sideways; CatmullRom curves through all three, so each
        // flight bends differently.
        sp = new Vector3(sp.x + UnityEngine.Random.Range(-500f, 500f), sp.y, sp.z);
        var ep = new Vector3(0, unitBattlePosY[i], 0);

        var mp = (sp + ep) / 2f;
        mp = new Vector3(mp.x + UnityEngine.Random.Range(-300f, 300f), mp.y, mp.z);

        units[unitIndex].transform.localPosition = sp;

        var unit = units[unitIndex].GetComponent<Unit>();
        var unitId = unit.UnitId;
        var unitData = GameManager.Instance.UnitMaster.GetUnit(unitId);
        // Element becomes a zero-based table index by subtracting 1; StartAttack uses the same
        // rule for its effect and sound tables.
        var index = (int)unitData.Element - 1;
        var tail = Instantiate(battleImageData.UnitTailEffect[index]);
        tail.transform.SetParent(units[unitIndex].transform);
        tail.transform.localPosition = Vector3.zero;
        tail.transform.rotation = Quaternion.identity;
        tail.transform.localScale = Vector3.one;
        tail.SetActive(true);
        tails[unitIndex] = tail;

        // A delay of (num - i) × 0.1 s launches later orders first: with num 3, order 2 leaves at
        // 0.1 s and order 0 at 0.3 s.
        sequence.Join(DOTween.Sequence().AppendInterval((num - i) * 0.1f)
          .AppendCallback(() => SoundManager.Instance.Play("se_swipe"))
          .Append(units[unitIndex].transform.DOLocalPath(new Vector3[] { sp, mp, ep }, 0.5f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.OutQuad)));
      }

      sequence.Play();
      yield return sequence.WaitForCompletion();

      for (int i = 0; i < num; ++i)
      {
        int unitIndex = GetBattleUnitIndex(i, startIndex);
        // Trails are kept for a second after landing.
        Destroy(tails[unitIndex], 1.0f);
      }

      // A No answer drops the landed units with a 0.5 s tween delay after a 0.2 s wait, and
      // onComplete runs without waiting for the drop.
      if (yesno == QuizYesNo.No)
      {
        yield return new WaitForSeconds(0.2f);
        
        for (int i = 0; i < num; ++i)
        {
          int unitIndex = GetBattleUnitIndex(i, startIndex);
          units[unitIndex].transform.DOLocalMoveY(-100f, 0.25f).SetDelay(0.5f);
        }

        onComplete();
      }
      else
      {
        // Waiting playerIndex × 0.1 s staggers the columns of different players.
        yield return new WaitForSeconds(playerIndex * 0.1f);

        for (int i = 0; i < num; ++i)
        {
          int unitIndex = GetBattleUnitIndex(i, startIndex);
          if (StartAttack(i, unitIndex))
          {
            // Only units that attacked hold the loop, for example (3 + 1) × 0.2 = 0.8 s with
            // playerNum 3; units without attacks are dropped with no wait.
            yield return new WaitForSeconds((playerNum + 1) * 0.2f);
          }
        }

        yield return new WaitForSeconds(0.5f);
        // The critical state for this position is cleared once all of this column's attacks have
        // started.
        SingletonMonoBehaviour<MainGame>.Instance.ResetCritical(positionIndex);

        onComplete();
      }
    }

    /// <summary>
    /// Returns false and drops the unit when the battle data lists no attacks for this battle
    /// order; otherwise it starts the attack sequence and returns true at once, because the
    /// sequence's completion instruction is not yielded here.
    /// </summary>
    private bool StartAttack(int i, int unitIndex)
    {
      // ユニットの攻撃
      var pa = SingletonMonoBehaviour<MainGame>.Instance.BattleData.GetPlayerAttack(playerIndex, i);

      if (pa.Count <= 0)
      {
        units[unitIndex].transform.DOLocalMoveY(-100f, 0.25f).SetDelay(0.5f);
        return false;
      }

      var unit = units[unitIndex].GetComponent<Unit>();
      var unitId = unit.UnitId;
      var unitData = GameManager.Instance.UnitMaster.GetUnit(unitId);

      var unitEffect = Instantiate(SingletonMonoBehaviour<MainGame>.Instance.BattleImageData.UnitAppearEffect[(int)unitData.Element - 1]);
      unitEffect.transform.SetParent(transform);
      unitEffect.transform.localScale = Vector3.one;
      unitEffect.transform.localPosition = new Vector3(0, unitEffectPosY, 0);
      unitEffect.SetActive(false);

      // Spins 360 degrees about y while rising to effect height and growing to 1.1, shows the
      // transparent image and the appear effect, and after 0.1 s grows and fades in the image
      // while the unit shrinks to nothing. It then fires the attacks, holds 0.5 s, and fades out
      // and hides the image.
      DOTween.Sequence()
        .OnStart(() => {
          unitImage[unitIndex].SetActive(false);
          unitImage[unitIndex].transform.localScale = Vector3.zero;
        })
        .Append(units[unitIndex].transform.DOLocalRotate(new Vector3(0f, 360f, 0f), 0.2f).SetRelative())
        .Join(units[unitIndex].transform.DOLocalMoveY(unitEffectPosY, 0.2f))
        .Join(units[unitIndex].transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.2f))
        .AppendCallback(() => {
          unitImage[unitIndex].SetActive(true);
          unitImage[unitIndex].GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
          unitEffect.SetActive(true);
          Destroy(unitEffect, 1.0f);
        })
        .AppendInterval(0.1f)
        .Append(unitImage[unitIndex].transform.DOScale(GameManager.Instance.UnitImageMaster.GetImageScale(unitId) * 1.0f, 0.2f).SetEase(Ease.OutBack))
        .Join(unitImage[unitIndex].GetComponent<Image>().DOFade(1f, 0.1f))
        .Join(units[unitIndex].transform.DOScale(Vector2.zero, 0.1f))
        .AppendCallback(() =>
        {
          // One sound and one effect per attack entry, each passed that entry's target, attack
          // value and music type.
          for (int j = 0; j < pa.Count; ++j)
          {
            string[] elementAudio = {
              "se_attack_01",
              "se_attack_02",
              "se_attack_03",
              "se_attack_04",
              "se_attack_05",
            };

            SoundManager.Instance.Play(elementAudio[(int)unitData.Element - 1]);

            var target = pa[j].Target;
            var attack = pa[j].Attack;
            var musicType = pa[j].Type;

            var effect = Instantiate(attackEffect);
            effect.transform.SetParent(transform);
            effect.transform.localScale = Vector2.one;
            effect.transform.localPosition = new Vector2(0, unitEffectPosY);
            effect.GetComponent<PlayerAttackEffect>().Attack(playerIndex, unitId, target, attack, musicType);
          }
        })
        .AppendInterval(0.5f)
        .Append(unitImage[unitIndex].GetComponent<Image>().DOFade(0.0f, 0.1f))
        .AppendCallback(() => {
          unitImage[unitIndex].SetActive(false);
        })
        .WaitForCompletion();
      
      return true;
    }

    /// <summary>
    /// Units processed in battle order each move to first sibling, so order 0 ends up drawn in
    /// front of the other units; images all move to last sibling and are drawn over every unit,
    /// with order 5's image on top.
    /// </summary>
    public void SetPriority(int start)
    {
      for (int i = 0; i < Deck.DeckUnitNum; ++i)
      {
        int index = GetBattleUnitIndex(i, start);
        units[index].transform.SetAsFirstSibling();
      }

      for (int i = 0; i < Deck.DeckUnitNum; ++i)
      {
        int index = GetBattleUnitIndex(i, start);
        unitImage[index].transform.SetAsLastSibling();
      }
    }

    /// <summary>
    /// Same rule as Deck.GetBattleUnitIndex with start in place of the marker: with start 3, orders
    /// 1 to 5 map to slots 3, 4, 5, 1, 2.
    /// </summary>
    private int GetBattleUnitIndex(int i, int start)
    {
      int index = i;

      if (i > 0)
      {
        index = start + i - 1;

        if (index >= Deck.DeckUnitNum)
        {
          index -= (Deck.DeckUnitNum - 1);
        }
      }

      return index;
    }
  }
}

/*
 * Manages the six-slot deck row on screen: SetDeck rebuilds the unit objects from the prefab and
 * resets the top marker to slot 1, and Display, Hide, SetGenre, SetQuiz and SetFailure animate the
 * row with DOTween. Battle order starts with slot 0, then GetBattleUnitIndex walks slots 1 to 5
 * cyclically from the marker, and RotateTopMarkerIndex advances the marker with the same wrap
 * rule.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using Circle.Data;
using UnityEngine.UI;

namespace Circle.MainGame
{
  public class Deck : MonoBehaviour
  {
    public const int DeckUnitNum = 6;
    private const float AttackYPos = 85f;
    private const float WaitYPos = 35f;
    private const float CorrectYPos = 135f;
    private const float HideYPos = -100;
    private const float LeaderOffsetYPos = 16f;
    private const float TopMarkerYPos = 30f;

    [SerializeField]
    private GameObject unitPrefab;

    [SerializeField]
    private GameObject[] units = new GameObject[DeckUnitNum];

    [SerializeField]
    private GameObject leaderFrame;

    [SerializeField]
    private GameObject topMarker;

    private int topMarkerIndex;

    /// <summary>
    /// X position of each of the six slots, indexed by slot; the top marker is also placed 50 units
    /// left of its slot's entry.
    /// </summary>
    private static float[] deckXPosTable =
    {
      -253f,
      -141f,
      -41f,
       59f,
       159f,
       259f
    };

    public void SetDeck(int playerIndex, int[] deck)
    {
      // Clearing old units first lets SetDeck be called again on the same row; the deck is then
      // laid out slot by slot, so it must hold at most DeckUnitNum entries.
      for (int i = 0; i < DeckUnitNum; ++i)
      {
        if (units[i] != null)
        {
          Destroy(units[i]);
          units[i] = null;
        }
      }

      for (int i = 0; i < deck.Length; ++i)
      {
        var unit = Instantiate(unitPrefab);
        unit.transform.SetParent(transform);
        unit.GetComponent<RectTransform>().anchoredPosition = new Vector2(deckXPosTable[i], HideYPos);
        unit.transform.localScale = Vector3.one;
        unit.GetComponent<Unit>().Initialize(playerIndex, i, deck[i]);
        unit.name = string.Format("unit{0}", i);

        units[i] = unit;
      }

      // The marker begins at slot 1, the first slot after the leader, and moving it to last
      // sibling draws it over the newly created units.
      topMarkerIndex = 1;
      topMarker.transform.SetAsLastSibling();
    }

    public void Display()
    {
      for (int i = 0; i < units.Length; ++i)
      {
        float yPos = AttackYPos;

        // The leader slot and the marked slot sit higher by LeaderOffsetYPos.
        if (i == 0 || i == topMarkerIndex)
        {
          yPos += LeaderOffsetYPos;
        }

        units[i].transform.DOLocalMoveY(yPos, 0.5f);
      }

      topMarker.transform.localPosition = new Vector2(deckXPosTable[topMarkerIndex] - 50, TopMarkerYPos);

      GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.5f);
      leaderFrame.GetComponent<Image>().DOFade(1f, 0.5f);
      topMarker.GetComponent<Image>().DOFade(1f, 0.5f);
    }

    public void Hide()
    {
      GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -200), 0.5f);
      leaderFrame.GetComponent<Image>().DOFade(0f, 0.5f);
      topMarker.GetComponent<Image>().DOFade(0f, 0.5f);
    }

    public void SetGenre(int starLevel)
    {
      // starLevel + 1 units take part, counted in battle order: starLevel 2 flashes and raises the
      // leader and the two slots from the marker onward, and lowers the rest to WaitYPos.
      int num = starLevel + 1;

      for (int i = 0; i < num; ++i)
      {
        int index = GetBattleUnitIndex(i);
        units[index].GetComponent<Unit>().FlashIcon();
        units[index].transform.DOLocalMoveY(AttackYPos + LeaderOffsetYPos, 0.5f);
      }

      for (int i = num; i < units.Length; ++i)
      {
        int index = GetBattleUnitIndex(i);
        units[index].transform.DOLocalMoveY(WaitYPos, 0.5f);
      }

      topMarker.GetComponent<Image>().DOFade(0f, 0.5f);
    }

    public void SetQuiz(int starLevel)
    {
      int num = starLevel + 1;

      var sequence = DOTween.Sequence();
      // Join starts a tween with the last added item, so the non-participants drop during this
      // opening 0.5 s interval, and the participants' rise, pause, drop and flash start together
      // when it ends, about 1.1 s before the row deactivates.
      sequence.AppendInterval(0.5f);

      for (int i = num; i < units.Length; ++i)
      {
        int index = GetBattleUnitIndex(i);
        sequence.Join(units[index].transform.DOLocalMoveY(HideYPos, 0.25f).SetEase(Ease.InBack));
      }

      sequence.AppendInterval(0.6f);

      for (int i = 0; i < num; ++i)
      {
        int index = GetBattleUnitIndex(i);
        sequence.Join(
          DOTween.Sequence()
            .Append(units[index].transform.DOLocalMoveY(CorrectYPos, 0.25f))
            .AppendInterval(0.2f)
            .Append(units[index].transform.DOLocalMoveY(HideYPos, 0.15f)));
        sequence.Join(units[index].GetComponent<Unit>().FlashIcon());
      }

      sequence.Join(leaderFrame.GetComponent<Image>().DOFade(0f, 0.5f));
      sequence.Join(topMarker.GetComponent<Image>().DOFade(0f, 0.5f));
      sequence.OnComplete(() => gameObject.SetActive(false));
      sequence.Play();
    }

    public IEnumerator SetFailure()
    {
      var sequence = DOTween.Sequence();

      for (int i = 0; i < units.Length; ++i)
      {
        // Every unit falls at once with a random whole-degree tilt from -60 up to 59.
        sequence.Insert(0f, units[i].transform.DOLocalMoveY(HideYPos, 0.25f).SetEase(Ease.InBack));
        sequence.Insert(0f, units[i].transform.DORotate(new Vector3(0f, 0f, UnityEngine.Random.Range(-60, 60)), 0.25f));
      }

      sequence.Insert(0f, leaderFrame.GetComponent<Image>().DOFade(0f, 0.5f));
      sequence.Insert(0f, topMarker.GetComponent<Image>().DOFade(0f, 0.5f));
      sequence.AppendInterval(0.5f);
      // Rotations are reset after hiding so the next display starts upright.
      sequence.OnComplete(() =>
      {
        gameObject.SetActive(false);

        for (int i = 0; i < units.Length; ++i)
        {
          units[i].transform.localRotation = Quaternion.identity;
        }
      });

      // The calling coroutine resumes after about one second: 0.5 s of tweens plus the appended
      // 0.5 s interval.
      yield return sequence.Play().WaitForCompletion();
    }

    public void RotateTopMarkerIndex(int starLevel)
    {
      // Steps above 5 are clamped to 5, and the wrap subtracts 5, keeping the marker within 1 to
      // 5: marker 4 plus 3 gives 7, wrapped to 2.
      if (starLevel <= 0) return;

      if (starLevel >= DeckUnitNum)
      {
        starLevel = DeckUnitNum - 1;
      }

      var move = topMarkerIndex;
      move += starLevel;

      if (move >= DeckUnitNum)
      {
        move -= (DeckUnitNum - 1);
      }

      topMarkerIndex = move;
    }

    public int GetTopMarkerIndex()
    {
      return topMarkerIndex;
    }

    public bool DispSkillIndicator(int index, bool disp)
    {
      return units[index].GetComponent<Unit>().DispSkillIndicator(disp);
    }

    /// <summary>
    /// Maps battle order to a slot: order 0 is the leader slot, later orders run from the marker
    /// and wrap past slot 5 back to slot 1, so with marker 4 orders 1 to 5 map to 4, 5, 1, 2, 3.
    /// </summary>
    public int GetBattleUnitIndex(int i)
    {
      int index = i;

      if (i > 0)
      {
        index = topMarkerIndex + i - 1;

        if (index >= DeckUnitNum)
        {
          index -= (DeckUnitNum - 1);
        }
      }

      return index;
    }

    public GameObject GetSkillReadyUnitForTutorial()
    {
      // Picks the first filled slot; if every slot is empty it logs an error and returns units[0].
      GameObject target = null;

      for (int i = 0; i < units.Length; ++i)
      {
        if (units[i] != null)
        {
          target = units[i];
          break;
        }
      }

      if (target == null)
      {
        Debug.LogError("not found target");
        target = units[0];
      }

      return target;
    }

    public Vector3 GetUnitPosition(int index)
    {
      return units[index].transform.position;
    }
  }
}

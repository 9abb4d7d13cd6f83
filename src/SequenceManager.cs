using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// シーン遷移と画面前面のパネルを扱うマネージャー
/// </summary>
public class SequenceManager : SingletonMonoBehaviour<SequenceManager>
{
	public enum Scene
	{
		Init,
		Town,
		Custom,
	}

	/// <summary>
	/// 画面全体を覆うパネル（Image 付き）
	/// </summary>
	public GameObject frontPanel;

	public void ChangeScene(Scene scene)
	{
		SceneManager.LoadScene(scene.ToString());
	}

	/// <summary>
	/// 前面パネルを表示し、その Image の不透明度を alpha まで time 秒で変える
	/// </summary>
	public Tween Fade(float alpha, float time)
	{
		frontPanel.SetActive(true);
		return frontPanel.GetComponent<Image>().DOFade(alpha, time);
	}
}

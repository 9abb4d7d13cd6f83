using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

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
	/// 前面パネルの透明度を sec 秒で alpha にする
	/// </summary>
	public Tween Fade(float alpha, float sec)
	{
		return frontPanel.GetComponent<UnityEngine.UI.Image>().DOFade(alpha, sec);
	}
}

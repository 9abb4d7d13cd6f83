/*
 * Shows a panel whose title is the server error and whose body is the given message.
 */
using UnityEngine;
using UnityEngine.UI;
using Circle.Common.SCWeb;

/// <summary>
/// メンテナンス・バージョン違い・アカウント停止などで先へ進めないときに出すパネル
/// </summary>
public class NewMaintenancePanel : SingletonMonoBehaviour<NewMaintenancePanel>
{
	public GameObject panel;
	public Text titleText;
	public Text messageText;

	public void Open(NetworkSCWebError error, string message)
	{
		panel.SetActive(true);
		// Enum ToString gives the member name, or the bare number for a code the enum doesn't
		// define.
		titleText.text = error.ToString();
		messageText.text = message;
	}
}

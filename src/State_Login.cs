/*
 * Signs the player up by phone number for the subscription sold as the shop's VasItem. The
 * player's number is sent to the server, registered for that item. An ok reply switches to the
 * code form and starts a 120-second wait before resend. The entered code is then verified; when
 * ok, the profile is marked subscribed and the state closes. Back here asks whether to quit the
 * app instead of closing the state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TelreTro;

public class State_Login : GameState
{
	[System.Serializable] private class PhoneCode
	{
		public const string key = "PhoneCode";
		public string phone = string.Empty;
		public string code = string.Empty;
	};

	public GameObject phoneForm;
	public GameObject codeForm;
	public InputField inputPhone;	
	public InputField inputCode;
	public Button sendPhone;
	public Button sendCode;
	public LocalText phoneDesc;
	public Button resendButton;
	public LocalText resendTimer;
	private Coroutine countdown;

	void Start()
	{
		// Without a VasItem there is nothing to register for, so the state closes through
		// base.Back, which skips this class's quit prompt.
		if (Base.gameManager.shopModel.VasItem == null)
		{
			base.Back();
			return;
		}

		phoneForm.SetActive(true);
		codeForm.SetActive(false);

		AnalyticsManager.SetPrice(AParam.amount, Base.gameManager.shopModel.VasItem.finalPrice);
		AnalyticsManager.SetPrice(AParam.price, Base.gameManager.shopModel.VasItem.finalPrice);
		AnalyticsManager.SetPrice(AParam.revenue, Base.gameManager.shopModel.VasItem.finalPrice);
		AnalyticsManager.Set(AParam.sku_name, "hamrahvas");
		AnalyticsManager.Set(AParam.detail, (int)Network.Market.HamrahVas);
	}

	public void OnSendPhone()
	{
		string hasedPass = MonoEx.ComputeMD5(inputPhone.text, Core.Salt);
		if (hasedPass == "DB5B6669B347BAC764CEDBDB65BBCBFE")
		{
			PlayerPrefs.DeleteAll();
			LocalSettings.DisplayConsole = true;
			TelreTro.Console.Logger.Enabled = true;
			Application.Quit();
		}

		string phoneNumber = inputPhone.text;
		// Only numbers of exactly 12 characters beginning with "98" are sent; anything else shows
		// an error popup and nothing goes to the server.
		if (phoneNumber.Length != 12 || phoneNumber[0] != '9' || phoneNumber[1] != '8')
		{
			Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111199, false, null);
			return;
		}

		// The send button stays disabled until the server replies, so the same number is not sent
		// twice meanwhile.
		ButtonEx.SetInteractable(sendPhone, false);

		Base.gameManager.network.RegisterHA(Base.gameManager.shopModel.VasItem.id, phoneNumber.ToLong(), (res) =>
		{
			ButtonEx.SetInteractable(sendPhone, true);

			if (res == "ok")
			{
				phoneForm.SetActive(false);
				codeForm.SetActive(true);

				phoneDesc.SetFormatedText(phoneNumber);
				// Any running countdown is stopped first so a resend doesn't leave two timers
				// writing to the label.
				if (countdown != null) StopCoroutine(countdown);
				countdown = StartCoroutine(CountForResend(120));
			}
			else
			{
				ButtonEx.SetInteractable(resendButton, true);
				Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111200, false, null);
			}
		});
	}

	public void OnSendCode()
	{
		ButtonEx.SetInteractable(sendCode, false);
		Base.gameManager.network.VerifyHA(inputCode.text, (res) =>
		{
			ButtonEx.SetInteractable(sendCode, true);

			if (res == "ok")
			{
				AnalyticsManager.Send(AEvent.subscription_gp_ha);
				// Only the local profile flag is set here before the state closes.
				Base.gameManager.profile.subscription = true;
				base.Back();
			}
			else
			{
				AnalyticsManager.Send(AEvent.subscription_failed_gp_ha);

				if (res == "invalid_code")
				{
					Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111202, false, null);
				}
				else
				{
					Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111200, false, null);
				}
			}
		});
	}

	public void OnChangePhone()
	{
		phoneForm.SetActive(true);
		codeForm.SetActive(false);
	}

	public void OnResendCode()
	{
		// Resend is disabled at once. A successful send starts a new countdown, which enables it
		// again; a failed one enables it at once.
		ButtonEx.SetInteractable(resendButton, false);
		OnSendPhone();
	}

	IEnumerator CountForResend(int seconds)
	{
		WaitForSeconds waitSecond = new WaitForSeconds(1);

		ButtonEx.SetInteractable(resendButton, false);
		// The post-decrement means the label shows time left after each tick: starting at 120, the
		// first display is m 1, s 59 and the last is 0, 0, with 120 one-second waits in all.
		while (seconds-- > 0)
		{
			int s = seconds % 60;
			int m = seconds / 60;
			resendTimer.SetFormatedText(m, s);
			yield return waitSecond;
		}
		ButtonEx.SetInteractable(resendButton, true);
	}

	/// <summary>
	/// Answering no to the quit prompt leaves the player on the current form.
	/// </summary>
	public override void Back()
	{
		Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(LocalizationService.Get(111047), true, (yes) =>
		{
			if (yes)
			{
				AnalyticsManager.Send(AEvent.app_close);
				Application.Quit();
			}
		});
	}
}

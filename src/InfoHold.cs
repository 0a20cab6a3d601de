/*
 * Reads typed values from seven input fields and reports them through AnalyticsController in one
 * of three ways: as a plain event, as an event with one value, or as a Transaction event. Each
 * send then clears every field, including those of the other panels.
 */
using System.Collections.Generic;
using Game.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class InfoHold : MonoBehaviour
{
	public GameObject SendEventPanelText;

	public GameObject ValuePanelName;

	public GameObject ValuePanelValue;

	public GameObject TransactionProduct;

	public GameObject TransactionCurrency;

	public GameObject TransactionPrice;

	public GameObject TransactionQuantity;

	private void Start()
	{
		Debug.Log("Application Started");
	}

	public void SendEvent()
	{
		// An empty field reports an event with an empty name, and no parameters are attached.
		AnalyticsController.Instance.Report(this.SendEventPanelText.GetComponent<InputField>().text, null);
		ClearAll();
	}

	public void SendEventWithValue()
	{
		AnalyticsController.Instance.Report(this.ValuePanelName.GetComponent<InputField>().text, new Dictionary<string, object>
		{
			{"Value", this.ValuePanelValue.GetComponent<InputField>().text}
		});
		ClearAll();
	}

	public void Transaction()
	{
		// Price and quantity are sent as the raw field text. The report carries strings, not
		// numbers, and an empty field sends an empty string.
		AnalyticsController.Instance.Report("Transaction", new Dictionary<string, object>
		{
			{"Product", this.TransactionProduct.GetComponent<InputField>().text},
			{"Currency", this.TransactionCurrency.GetComponent<InputField>().text},
			{"Price", this.TransactionPrice.GetComponent<InputField>().text},
			{"Quantity", this.TransactionQuantity.GetComponent<InputField>().text}
		});
		ClearAll();
	}

	/// <summary>
	/// Runs after every send, so a later send starts from empty fields on all panels.
	/// </summary>
	private void ClearAll()
	{
		this.SendEventPanelText.GetComponent<InputField>().text = string.Empty;
		this.ValuePanelName.GetComponent<InputField>().text = string.Empty;
		this.ValuePanelValue.GetComponent<InputField>().text = string.Empty;
		this.TransactionProduct.GetComponent<InputField>().text = string.Empty;
		this.TransactionCurrency.GetComponent<InputField>().text = string.Empty;
		this.TransactionPrice.GetComponent<InputField>().text = string.Empty;
		this.TransactionQuantity.GetComponent<InputField>().text = string.Empty;
	}
}

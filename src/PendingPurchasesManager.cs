using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The queue of token purchases the server has not yet credited. A purchase is written to the data
/// folder before it is sent, so one that cannot be sent now (no connection) is sent by a later call,
/// in this session or the next. Requests go out one at a time, oldest first.
/// </summary>
public class PendingPurchasesManager : MonoBehaviour
{
	#region Types

	private class PendingPurchase
	{
		public string m_userId;
		public string m_data;
		public string m_signature;

		public PendingPurchase(string userId, string data, string signature)
		{
			m_userId = (null == userId) ? string.Empty : userId;
			m_data = (null == data) ? string.Empty : data;
			m_signature = (null == signature) ? string.Empty : signature;
		}
	}

	#endregion

	#region Member Data

	public CategoricalPurchaseManager m_purchaseManager;

	// Stored as an EasySave string array of (userId, data, signature) triples, oldest first.
	private const string PENDING_PURCHASES_FILE_NAME = "pendingPurchases.fcx";
	private const int FIELDS_PER_PURCHASE = 3;

	private List<PendingPurchase> m_pendingPurchases;
	private PendingPurchase m_requestInFlight;

	#endregion

	#region Public Methods

	/// <summary>
	/// Queues a purchase and saves the queue.
	/// </summary>
	public void AddPurchase(string userId, string data, string signature)
	{
		LoadPendingPurchases();

		m_pendingPurchases.Add(new PendingPurchase(userId, data, signature));
		SavePendingPurchases();
	}

	/// <summary>
	/// Sends the oldest queued purchase to the server, and each next one as the one before is
	/// credited. Does nothing while a request is in flight. A purchase the server credited is taken
	/// off the queue; on any other answer (no connection, for one) the queue stays as it is and
	/// sending stops until the next call.
	/// </summary>
	public void SendPendingRequests()
	{
		LoadPendingPurchases();

		if (null != m_requestInFlight || 0 == m_pendingPurchases.Count)
		{
			return;
		}

		SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
		if (null == socialCoreManager)
		{
			return;
		}

		m_requestInFlight = m_pendingPurchases[0];
		socialCoreManager.AddPurchasedTokens(m_requestInFlight.m_userId, m_requestInFlight.m_data,
			m_requestInFlight.m_signature, OnAddPurchasedTokensResponse);
	}

	#endregion

	#region Private Methods

	private void OnAddPurchasedTokensResponse(SocialCoreStatus status, int numTokens, string signature)
	{
		m_requestInFlight = null;

		if (SocialCoreStatus.Success != status)
		{
			FCUtility.Log("PendingPurchasesManager: purchase kept for later, status " + status);
			return;
		}

		// The server echoes the signature of the purchase it credited.
		PendingPurchase credited = FindPurchase(signature);
		ConsumePurchase(credited);
		RemovePurchase(credited);

		SendPendingRequests();
	}

	private PendingPurchase FindPurchase(string signature)
	{
		if (string.IsNullOrEmpty(signature))
		{
			return null;
		}

		for (int i = 0, count = m_pendingPurchases.Count; i < count; ++i)
		{
			if (m_pendingPurchases[i].m_signature == signature)
			{
				return m_pendingPurchases[i];
			}
		}
		return null;
	}

	// A credited purchase is consumed, so the store sells its product again and no longer hands it back.
	private void ConsumePurchase(PendingPurchase purchase)
	{
		if (null == purchase || null == m_purchaseManager)
		{
			return;
		}

		GooglePlayOrderData orderData = m_purchaseManager.GetGooglePlayOrderData(purchase.m_data);
		if (null != orderData && m_purchaseManager.IsProductConsumable(orderData.productId))
		{
			m_purchaseManager.ConsumeProduct(orderData.productId);
		}
	}

	private void RemovePurchase(PendingPurchase purchase)
	{
		if (null != purchase && m_pendingPurchases.Remove(purchase))
		{
			SavePendingPurchases();
		}
	}

	private void LoadPendingPurchases()
	{
		if (null != m_pendingPurchases)
		{
			return;
		}

		m_pendingPurchases = new List<PendingPurchase>();

		if (!PersistentData.FileExists(PENDING_PURCHASES_FILE_NAME))
		{
			return;
		}

		string[] rawData = EasySave.loadStringArray(PENDING_PURCHASES_FILE_NAME);
		if (null == rawData)
		{
			return;
		}

		for (int i = 0; i + FIELDS_PER_PURCHASE <= rawData.Length; i += FIELDS_PER_PURCHASE)
		{
			m_pendingPurchases.Add(new PendingPurchase(rawData[i], rawData[i + 1], rawData[i + 2]));
		}
	}

	private void SavePendingPurchases()
	{
		if (0 == m_pendingPurchases.Count)
		{
			PersistentData.DeleteFile(PENDING_PURCHASES_FILE_NAME);
			return;
		}

		string[] rawData = new string[m_pendingPurchases.Count * FIELDS_PER_PURCHASE];
		for (int i = 0, count = m_pendingPurchases.Count; i < count; ++i)
		{
			PendingPurchase purchase = m_pendingPurchases[i];
			rawData[i * FIELDS_PER_PURCHASE] = purchase.m_userId;
			rawData[i * FIELDS_PER_PURCHASE + 1] = purchase.m_data;
			rawData[i * FIELDS_PER_PURCHASE + 2] = purchase.m_signature;
		}
		EasySave.save(rawData, PENDING_PURCHASES_FILE_NAME);
	}

	#endregion
}

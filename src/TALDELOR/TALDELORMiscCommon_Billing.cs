/*
 * Two abstract billing bases. CLHSBillingBase keeps a queue of store purchases that still await
 * confirmation and saves it to disk through the serializer. A completed Android or iOS purchase is
 * appended and saved. ProcessUnconfirmedBillings then hands the head of the queue to the
 * subclass's _ProcessConfirmBilling. BillingIsConfirmed or BillingIsInvalid remove that record,
 * save, and move on to the next. CLHSFivePackBillingBase is a MonoBehaviour that registers named
 * items and runs one AndroidFivePack purchase at a time, with the result arriving as a string in
 * OnFivePackBillingPurchaseResult.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TALDELOR;

namespace TALDELOR
{
	/// <summary>
	/// The constructor registers the instance as the singleton and loads any saved unconfirmed
	/// purchases, but it does not start processing them.
	/// </summary>
	public abstract class CLHSBillingBase : ILHSSerializable
	{
		public static CLHSSingleton< CLHSBillingBase >
						s_Singleton = new CLHSSingleton< CLHSBillingBase >();

		/// <summary>
		/// IsValid reports true only when this flag is set and a billing instance has been
		/// constructed.
		/// </summary>
		public static bool	s_Enabled = false;

		public class CBillingInfo : ILHSSerializable
		{
			public enum EBillType
			{
				BILLTYPE_NONE,
				BILLTYPE_ANDROID,
				BILLTYPE_IOS,
			}

			public EBillType			m_BillType;
			public string				m_ItemCode;

			/// <summary>
			/// For Android these hold the signature and purchase data; for iOS they hold the
			/// receipt and the transaction code.
			/// </summary>
			public string				m_Signature = string.Empty;
			public string				m_PurchaseData = string.Empty;

			public
			CBillingInfo( EBillType	billtype,
						  string	itemcode )
			{
				m_BillType = billtype;
				m_ItemCode = itemcode;
			}

			public string GetFullFileName( string name )
			{

				return string.Empty;
			}

			/// <summary>
			/// Writes only the two payload strings; the outer serializer writes the bill type and
			/// item code first. Streams older than version 2 carry one more string, which is read
			/// into a local and dropped.
			/// </summary>
			public bool _Serialize_DontCall_( CLHSSerializerBase ser )
			{
				ser.Add( ref m_Signature );
				ser.Add( ref m_PurchaseData );

				if( ser.m_Version < 2 )
				{
					string	billitem = string.Empty;
					ser.Add( ref billitem );
				}

				return true;
			}
		}

		public class CPurchasableItem
		{

			public string m_ProductID;
			public string m_Title;
			public string m_Price;
			public string m_Type;

			public string m_Description;
		}

		private static byte[]		s_FileHeader = new byte[]{ 0x42, 0x49, 0x4c, 0x4c }; // BILL

		public List< CPurchasableItem >		m_PurchasableItems = new List< CPurchasableItem >();
		public List< CBillingInfo >			m_UnconfirmedBillingInfos = new List< CBillingInfo >();

		public bool							m_BeingPurchase { get; private set; }
		public bool							m_ProcessingUnconfirmed { get; private set; }

		private string						m_PackageName;

		public static bool		IsValid()
		{

			// Both conditions are required: an instance registered by the constructor and billing
			// switched on.
			return s_Singleton.m_Value != null && s_Enabled;
		}

		public
		CLHSBillingBase( string packagename, string publickey )
		{

			s_Singleton.Set( this );

			m_BeingPurchase = m_ProcessingUnconfirmed = false;

			m_PackageName = packagename;

			Load();
		}

		public string GetFullFileName( string name )
		{

			// The format string has no placeholder, so the name is ignored and the result is
			// always "Billing.info".
			return string.Format( "Billing.info", name );
		}

		public bool _Serialize_DontCall_( CLHSSerializerBase ser )
		{

			// Record layout: a count, then for each record an int bill type, the item code, and
			// the nested payload. Loading appends to the existing list without clearing it.
			if( ser.m_IsLoading )
			{
				int		count = 0;
				ser.Add( ref count );
				for( int ii = 0; ii < count; ii++ )
				{
					int		biltype = 0;
					ser.Add( ref biltype );
					string	itemcode = null;
					ser.Add( ref itemcode );

					// The int is cast to the enum without a range check.
					CBillingInfo	newinfo = new CBillingInfo( (CBillingInfo.EBillType)biltype, itemcode );
					if( !newinfo._Serialize_DontCall_( ser ) )
					{

						// Records read before the failure stay in the list.
						return false;
					}

					m_UnconfirmedBillingInfos.Add( newinfo );
				}

				CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_NORMAL,
											  "{0} Unconfirmed Purchases are loaded"
											  , m_UnconfirmedBillingInfos.Count );
			}
			else
			{
				int		count = m_UnconfirmedBillingInfos.Count;
				ser.Add( ref count );
				for( int ii = 0; ii < count; ii++ )
				{
					CBillingInfo	saveinfo = m_UnconfirmedBillingInfos[ii];

					int		biltype = (int)saveinfo.m_BillType;
					ser.Add( ref biltype );
					string	itemcode = saveinfo.m_ItemCode;
					ser.Add( ref itemcode );

					if( !saveinfo._Serialize_DontCall_( ser ) )
					{

						return false;
					}
				}
			}

			return true;
		}

		public bool		Load()
		{
			try
			{

				// Any exception is logged and the shared thrown-exception flag is cleared, so the
				// failed load does not linger as a pending error; the method then returns false.
				return CLHSLoadProcessor.Load( s_FileHeader, CLHSCommonDatum.s_UID, this, true );
			}
			catch( System.Exception e )
			{

				CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR,
											  "Unconfirmed billing load failed: {0}", e.ToString() );

				CLHSThrowCommon.s_ExceptionThrowed = false;
				return false;
			}
		}

		public bool		Save()
		{

			// Writes version 2, so the extra legacy string in CBillingInfo is neither written nor
			// expected on the next load.
			return CLHSSaveProcessor.Save( s_FileHeader, 2, CLHSCommonDatum.s_UID, this, true );
		}

		public void RetrieveStoreList( string[] storelist )
		{

		}

		/// <summary>
		/// Linear search by product ID; returns null when nothing matches.
		/// </summary>
		public CPurchasableItem GetPurchasableItem( string itemcode )
		{
			for( int iStore = 0; iStore < m_PurchasableItems.Count; iStore++ )
			{
				if( m_PurchasableItems[iStore].m_ProductID == itemcode )
				{

					return m_PurchasableItems[iStore];
				}
			}
			return null;
		}

		private void ConsumeProduct( string productid )
		{

		}

		public bool PurchaseItem( string itemcode )
		{

			// A new purchase is refused while a purchase or a confirmation is in progress.
			if( m_BeingPurchase || m_ProcessingUnconfirmed )
			{

				return false;
			}

			m_BeingPurchase = true;

			return true;
		}

		/// <summary>
		/// The record is saved before confirmation starts, so a purchase completed but not yet
		/// confirmed is reloaded on the next start.
		/// </summary>
		public void PurchaseAndroidCompleted( string itemcode, string purchasedata, string signature )
		{
				CBillingInfo	unconfirminfo = new CBillingInfo( CBillingInfo.EBillType.BILLTYPE_ANDROID, itemcode );
				unconfirminfo.m_Signature = signature;
				unconfirminfo.m_PurchaseData = purchasedata;

				m_UnconfirmedBillingInfos.Add( unconfirminfo );
				Save();

				ProcessUnconfirmedBillings();
		}

		public void PurchaseIOSCompleted( string itemcode, string transactioncode, string receipt )
		{
			CBillingInfo	unconfirminfo = new CBillingInfo( CBillingInfo.EBillType.BILLTYPE_IOS, itemcode );
			unconfirminfo.m_Signature = receipt;
			unconfirminfo.m_PurchaseData = transactioncode;

			m_UnconfirmedBillingInfos.Add( unconfirminfo );
			Save();

			ProcessUnconfirmedBillings();
		}

		/// <summary>
		/// Only the head of the queue is sent, and the flag blocks re-entry until one of the
		/// Billing callbacks clears it.
		/// </summary>
		public void ProcessUnconfirmedBillings()
		{
			if( m_ProcessingUnconfirmed )
			{
				return;
			}
			if( m_UnconfirmedBillingInfos.Count > 0 )
			{

				m_ProcessingUnconfirmed = true;
				_ProcessConfirmBilling( m_UnconfirmedBillingInfos[ 0 ] );
			}

			Save();
		}

		protected abstract void _ProcessConfirmBilling( CBillingInfo billinfo );


		/// <summary>
		/// Remove matches by reference, so the caller must pass the same instance that was given to
		/// _ProcessConfirmBilling. The method then starts the next record. If the subclass calls
		/// back synchronously, the whole queue drains through nested calls.
		/// </summary>
		public void BillingIsConfirmed( CBillingInfo billinfo )
		{

			m_UnconfirmedBillingInfos.Remove( billinfo );
			Save();

			m_ProcessingUnconfirmed = false;
			ProcessUnconfirmedBillings();
		}

		public void BillingIsInvalid( CBillingInfo billinfo )
		{

			m_UnconfirmedBillingInfos.Remove( billinfo );
			Save();

			m_ProcessingUnconfirmed = false;
			ProcessUnconfirmedBillings();
		}

		/// <summary>
		/// The record stays at the head of the queue and processing is not restarted; a later
		/// ProcessUnconfirmedBillings call sends the same record again.
		/// </summary>
		public void BillingIsFailed( CBillingInfo billinfo )
		{

			m_ProcessingUnconfirmed = false;
		}

		protected abstract void StoreListBuilt();

		protected abstract void PurchaseSucceeded( string itemcode );

		protected abstract void PurchaseFailed( string error );

		protected abstract void UnprocessedItemsArePresent();
	}

	/// <summary>
	/// A purchase on this class goes to the AndroidFivePack plugin with this GameObject's name and
	/// a callback method name; the plugin's reply arrives as a pipe-separated string.
	/// </summary>
	public abstract class CLHSFivePackBillingBase : MonoBehaviour
	{
		public class CBillingInfo
		{
			public string	m_Name;
			public int		m_ItemCode;
			public string	m_Title;

			public CBillingInfo( string name )
			{
				m_Name = name;
			}
		}

		public static CLHSSingleton<CLHSFivePackBillingBase>	s_Singleton = new CLHSSingleton< CLHSFivePackBillingBase >();

		private List< CBillingInfo >	m_BillingInfos = new List< CBillingInfo >();
		/// <summary>
		/// Non-null only while a purchase is waiting for its result.
		/// </summary>
		private CBillingInfo			m_CurrentProcessingBillInfo = null;

		protected CLHSFivePackBillingBase()
		{
			
		}

		public void Awake()
		{
			s_Singleton.Set( this );

			m_CurrentProcessingBillInfo = null;

			RegisterBillingInfos();
		}

		public void OnApplicationQuit()
		{
			// The null check in OnDestroy stops a second reset when quit is followed by
			// destruction.
			OnDestroy();
		}

		public void OnDestroy()
		{
			if( s_Singleton.m_Value == null )
			{

				return;
			}

			s_Singleton.Reset();
		}

		protected abstract void RegisterBillingInfos();

		protected abstract void PurchaseSuccess( CBillingInfo billinfo );

		protected abstract void PurchaseFailed( CBillingInfo billinfo, string detail );

		/// <summary>
		/// Duplicate names are ignored, so the first registration wins.
		/// </summary>
		public void AddBillingInfo( string name, int itemcode, string title )
		{

			if( GetBillingInfo( name ) != null )
			{

				return;
			}

			CBillingInfo	billinfo = new CBillingInfo( name );
			billinfo.m_ItemCode = itemcode;
			billinfo.m_Title = title;
			m_BillingInfos.Add( billinfo );
		}

		public CBillingInfo GetBillingInfo( string name )
		{
			for( int ii = 0; ii < m_BillingInfos.Count; ii++ )
			{
				if( m_BillingInfos[ ii ].m_Name == name )
				{

					return m_BillingInfos[ ii ];
				}
			}

			return null;
		}

		public void PurchaseItem( CBillingInfo billinfo )
		{
			if( m_CurrentProcessingBillInfo != null )
			{
				// The pending purchase is left untouched; only the new request is reported as
				// failed.
				PurchaseFailed( billinfo, "inprocessing" );

				return;
			}

			m_CurrentProcessingBillInfo = billinfo;
			
			// Passing the method name tells the plugin where to deliver the result string.
			AndroidFivePack.Instance.DoBilling( billinfo.m_ItemCode, gameObject.name, "OnFivePackBillingPurchaseResult" );
		}

		public void OnFivePackBillingPurchaseResult( string result )
		{

			if( m_CurrentProcessingBillInfo == null )
			{
				CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR, "FivePackBilling: Purchase fail: Current processing billinfo is null" );
				// With no pending purchase, the failure callback receives a null billinfo.
				PurchaseFailed( null, string.Empty );

				return;
			}

			try
			{

				Debug.Log( "FivePackBilling : BillingResult: " + result );
				// Expected form is "message|code", for example "OK|0", which parses code 0 and
				// counts as success; any other code is a failure with the message as detail. A
				// missing '|' or a non-numeric code throws and is only logged.
				string[]	resultArray = result.Split( '|' );

				Debug.Log( resultArray[ 0 ] );
				int		billingResult = int.Parse( resultArray[ 1 ] );

				if( billingResult == 0 )
				{
					CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_NORMAL, "FivePackBilling: Purchase {0} success.", m_CurrentProcessingBillInfo.m_Name );

					PurchaseSuccess( m_CurrentProcessingBillInfo );
				}
				else
				{
					CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR, "FivePackBilling: Purchase {0} fail: {1}", m_CurrentProcessingBillInfo.m_Name, resultArray[ 0 ].ToString() );

					PurchaseFailed( m_CurrentProcessingBillInfo, resultArray[ 0 ].ToString() );
				}
			}
			catch( System.Exception e )
			{
				CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR, "FivePackBilling: Purchase {0} fail: {1}", m_CurrentProcessingBillInfo.m_Name, e.ToString() );
			}

			// Cleared on every path so that the next purchase can start.
			m_CurrentProcessingBillInfo = null;
		}
	}
}

// Stand-in for Unity IAP's receipt validation (namespace UnityEngine.Purchasing.Security), part of
// billing, which answers unpaid: no receipt validates, so Validate always throws IAPSecurityException.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string pMessage) : base(pMessage)
		{
		}
	}

	public interface IPurchaseReceipt
	{
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public string purchaseToken { get; internal set; }
	}

	public static class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public static class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] pGooglePublicKey, byte[] pAppleRootCert, string pAppBundleId)
		{
		}

		public IPurchaseReceipt[] Validate(string pUnityIAPReceipt)
		{
			throw new IAPSecurityException("Receipt not valid: no receipt validates on this machine");
		}
	}
}

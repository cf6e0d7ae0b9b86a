/*
 * Holds a license key, the user it is licensed to and a licensed flag, all fixed at construction.
 * ToString joins user and key with a comma, or returns a fixed text when the key is null or empty.
 */
using QuestPDF.Infrastructure;
using System;
using System.Data.SqlTypes;
using System.Security.Cryptography.X509Certificates;

namespace FenneMex.Models
{
	public class LicenseInfo
	{
		public LicenseInfo(string licenseKey = "", string licensedUser = "", bool isLicensed = false)
		{
			LicenseKey = licenseKey;
			LicensedUser = licensedUser;
			IsLicensed = isLicensed;
		}

		public string LicenseKey { get; private set; }
		public string LicensedUser { get; private set; }
		public bool IsLicensed { get; private set; }

		public override string ToString()
		{
			if (String.IsNullOrEmpty(LicenseKey))
			{
				return "Unlicensed_Application";
			}

			return LicensedUser + "," + LicenseKey;
		}


	}
}

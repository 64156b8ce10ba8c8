using System.Net.Security;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UI = UnityEngine.UI;
using Net = System.Net;
using Tasks = System.Threading.Tasks;
using Crypto = System.Security.Cryptography;
using Debug = UnityEngine.Debug;

namespace TelreTro
{
	/// <summary>
	/// Friend is 8 and Enemy is 9, so default(Party), which is 0, matches neither member.
	/// </summary>
	public enum Party {
		Friend = 8,
		Enemy = 9
	}
}

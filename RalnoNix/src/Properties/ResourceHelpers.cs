using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace RalnoNix.Properties
{
	internal sealed class ResourceHelpers
	{
		private static readonly char[] Key;
		private static readonly string[] Cache;

		/// <summary>
		/// Cache has one slot per case, 0 to 19, in DecodeString.
		/// </summary>
		[SecuritySafeCritical]
		static ResourceHelpers()
		{
			Resources.EnsureResolverRegistered();
			Key = new char[] { 'K', 'E', 'Y', 'P', 'L', 'A', 'C', 'E' };
			Cache = new string[20];
		}

		internal static string DecodeString(int id)
		{
			// The index must fall in 0..19 or the Cache lookup throws before the switch runs.
			int index = id ^ 1848543519;
			// Each entry is decoded once; later calls return the stored string.
			string result = Cache[index];
			if (result != null)
			{
				return result;
			}
			string encoded;
			switch (index)
			{
				case 0:
					encoded = "";
					break;
				case 1:
					encoded = "";
					break;
				case 2:
					encoded = "";
					break;
				case 3:
					encoded = "";
					break;
				case 4:
					encoded = "";
					break;
				case 5:
					encoded = "";
					break;
				case 6:
					encoded = "";
					break;
				case 7:
					encoded = "";
					break;
				case 8:
					encoded = "";
					break;
				case 9:
					encoded = "";
					break;
				case 10:
					encoded = "ᇤ㠆ැ⡑";
					break;
				case 11:
					encoded = "";
					break;
				case 12:
					encoded = "";
					break;
				case 13:
					encoded = "";
					break;
				case 14:
					encoded = "";
					break;
				case 15:
					encoded = "";
					break;
				case 16:
					encoded = "";
					break;
				case 17:
					encoded = "";
					break;
				case 18:
					encoded = "";
					break;
				case 19:
					encoded = "";
					break;
				default:
					encoded = null;
					break;
			}
			int length = encoded.Length;
			char[] decoded = new char[length];
			char[] key = Key;
			int keyLength = key.Length;
			for (int i = 0; i < length; i++)
			{
				// Key position is (i + id) % keyLength. A negative id gives a negative remainder,
				// which throws here.
				decoded[i] = (char)(encoded[i] ^ key[(i + id) % keyLength]);
			}
			result = new string(decoded);
			Cache[index] = result;
			return result;
		}

		internal static string ConcatStrings(object first, object second, int key1, int key2)
		{
			return string.Concat(first, second);
		}

		internal static int GetProgressPercentage(ProgressChangedEventArgs args, int key1, int key2)
		{
			return args.ProgressPercentage;
		}

		internal static string FormatString(string format, object first, object second, int key1, int key2)
		{
			return string.Format(format, first, second);
		}

		internal static void AttachClickHandler(ButtonBase button, RoutedEventHandler handler, int key1, int key2)
		{
			button.Click += handler;
		}

		internal static void AttachHyperlinkClickHandler(Hyperlink link, RoutedEventHandler handler, int key1, int key2)
		{
			link.Click += handler;
		}

		internal static Stream GetEmbeddedResourceStream(Assembly assembly, string name, int key1, int key2)
		{
			return assembly.GetManifestResourceStream(name);
		}

		internal static long GetStreamLength(Stream stream, int key1, int key2)
		{
			return stream.Length;
		}

		internal static int ReadStreamByte(Stream stream, int key1, int key2)
		{
			return stream.ReadByte();
		}

		internal static void WriteStreamBytes(Stream stream, byte[] buffer, int offset, int count, int key1, int key2)
		{
			stream.Write(buffer, offset, count);
		}
	}
}

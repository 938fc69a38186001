/*
 * Reads and writes keys in INI-format files through the Windows private profile functions in
 * kernel32. Every method first checks that the file exists. If it doesn't, reads return the
 * caller's default and writes do nothing, so these methods never create a file.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace Dalrifen.JobReady
{
	public class IniKeys
	{
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section,string key,string def, StringBuilder retVal, int size, string filePath);

	    [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);

		[DllImport("kernel32")]
		private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

		public static string GetKeyString(string IniFile,string Section,string Key,string Def)
		{
			// The value is read into a 400-character buffer, so a longer value comes back cut
			// short.
			int capacity = 400;
            
			if (File.Exists(IniFile) == false)
				return Def;

			StringBuilder strTemp = new StringBuilder(capacity);

			// A missing section or key makes the call copy Def into the buffer instead.
			GetPrivateProfileString(Section,Key,Def,strTemp,capacity,IniFile);
			return strTemp.ToString();
		}

		public static int GetKeyInt(string IniFile,string Section,string Key,int Def)
		{
            if (File.Exists(IniFile) == false)
                return Def;

			return GetPrivateProfileInt(Section,Key,Def,IniFile);
		}

		public static void WriteKey(string IniFile, string Section, string Key, string Val)
		{
            if (File.Exists(IniFile) == false)
                return;

			WritePrivateProfileString(Section,Key,Val,IniFile);
		}
	}
}

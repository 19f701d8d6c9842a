using System;
using System.Text;

/*	THIS IS A GENERATED FILE! DO NOT EDIT! */

namespace NS_CardHotTopics
{
	public class IPC_HotSearch
	{
		[System.Runtime.InteropServices.DllImport("HiboardMsgHandle.dll", EntryPoint = "QryHotSearch", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern Boolean QryHotSearch(String language,StringBuilder buf,Int32 len);// 查询热点
		[System.Runtime.InteropServices.DllImport("HiboardMsgHandle.dll", EntryPoint = "QryRTHotSearch", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern Boolean QryRTHotSearch(String language,StringBuilder buf,Int32 len);// 查询实时热点
	};
}

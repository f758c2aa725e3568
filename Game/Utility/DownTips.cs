using UnityEngine;
using System.Collections;

namespace Utility{
	public class DownTips {
		public float Speed = 100;
		public float WaitSeconds = 5;

		private static DownTips m_DownTips;
		public static DownTips Inst
		{
			get { if (m_DownTips == null){ m_DownTips = new DownTips();} return m_DownTips; }
		}

		private bool  m_isSure = false;
		private bool m_isOver = true;
		public bool IsOver{
			get{ return m_isOver;}
		}
		/// <summary>
		/// Coroutine that blocks until the confirm button fires. The back button quits the
		/// application, so IsOver then never turns true. After confirm, the spinner turns at Speed
		/// for WaitSeconds.
		/// </summary>
		public IEnumerator Tips(string str,string sueBtnText,string backBtnText){
			m_isSure = false;
			m_isOver = false;
			Loading.ShowBox(str,sueBtnText,backBtnText,SureCallBack,BackCallBack);
			while(m_isSure == false){yield return null;}
			Loading.ShowRot(Speed);
			yield return new WaitForSeconds(WaitSeconds);
			Loading.HideRot();
			m_isOver = true;
		}
		public void SureCallBack(object arg){
			m_isSure = true;
			Loading.HideBox();
		}
		public void BackCallBack(object arg){
			Application.Quit();
		}
	}
}

using System;

namespace Comm6091 {
	/// <summary>
	/// TerminalDataReceiveEventArgsのクラス
	/// </summary>
	public class TerminalDataReceiveEventArgs : EventArgs {
		/// <summary>
		/// 受信文字列
		/// </summary>
		public byte[] data;
		/// <summary>
		/// TerminalDataReceiveEventArgsのコンストラクタ
		/// </summary>
		/// <param name="dt">受信文字列</param>
		public TerminalDataReceiveEventArgs(byte[] dt) {
			// Stores the caller's array reference as is; null is not rejected and the bytes are
			// not copied.
			this.data = dt;
		}
	}
}

/*
 * Event arguments that carry a progress message and, optionally, the LinkInfo it concerns; the
 * single-argument constructor leaves LinkInfo null.
 */
using System;

namespace ZendeLia {
	public class UpdateProgressTextArgs : EventArgs {
		public LinkInfo LinkInfo = null;
		public string ProgressText = "";

		public UpdateProgressTextArgs(string ProgressText) {
			this.ProgressText = ProgressText;
		}

		public UpdateProgressTextArgs(string ProgressText, LinkInfo LinkInfo) {
			this.ProgressText = ProgressText;
			this.LinkInfo = LinkInfo;
		}
	}
}

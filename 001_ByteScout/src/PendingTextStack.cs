/*
 * A Stack whose Push puts any pending text in front of the next pushed value as one StringBuilder
 * holding both, then clears the text so it applies to one push only.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

	internal class PendingTextStack : System.Collections.Stack
		{
		public override void Push(object obj)
			{
			if (pendingText == "") base.Push(obj);
			else
				{
				StringBuilder sb = new StringBuilder();
				sb.Append(pendingText).Append(obj.ToString());
				base.Push(sb);
				}
			pendingText = "";
			}

		internal string pendingText = "";
		}

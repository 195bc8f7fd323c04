/*
 * Event argument carrying an error code and message for handlers.
 */
using System;

namespace DraraVo.Common
{
		public class ErrorResult : EventArgs
		{
				public ErrorResult ()
				{
				}
				public string errorMessage{ get; set; }
				public int errorCode{ get; set; }
		}
}

/*
 * Base exception that turns integer error codes into messages. The static constructor parses the
 * resource table once into a shared dictionary. Each instance stores its code and any text the
 * caller gave. Message returns that text when it is set, and otherwise the table entry for the
 * code.
 */
using System;
using System.Collections.Generic;
using PetriNetBase.Properties;

namespace PetriNetBase.PNException
{
    public abstract class PetriNetException : Exception
    {
        private static Dictionary<int, string> errorCodes;
          static PetriNetException()
               {
                    errorCodes = new Dictionary<int, string>();
                    // Lines are split on the platform newline and empty lines are dropped; each
                    // kept line should read code;text, so "17;Bad arc" maps 17 to "Bad arc".
                    string[] split = Resources.ErrorCodes.Split(new[]{Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in split)
                    {
                         // The limit of 2 keeps any further semicolons inside the message text
                         // instead of splitting it again.
                         string[] parts = item.Split(new []{';'}, 2);
                         if(parts.Length >= 2)
                              try
                              {
                                   // A non-numeric code makes Parse throw, and a repeated code
                                   // makes Add throw; both are swallowed and that line is skipped,
                                   // so the first entry for a code wins.
                                   int code = int.Parse(parts[0]);
                                   errorCodes.Add(code, parts[1]);
                              }
                              catch
                              {
                              }
                    }
               }

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// A code with no table entry gives a fixed fallback text rather than null.
        /// </summary>
        public string InternalErrorMessage
        {
            get
            {
                string msg;
                if (errorCodes.TryGetValue(ErrorCode, out msg))
                {
                    return msg;
                }
                else
                {
                    return "Unknown internal error message.";
                }
            }
        }

        public bool ContinuePossible { get; set; }

        /// <summary>
        /// The given text, or the code table's text when none was given.
        /// </summary>
        public override string Message => ErrorMessage ?? InternalErrorMessage;

        public PetriNetException(int errorCode)
        {
            ErrorCode = errorCode;
            ContinuePossible = false;
        }

        public PetriNetException(int errorCode, string errorMsg)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMsg;
            ContinuePossible = false;
        }
    }
}

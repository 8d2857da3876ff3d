/*
 * Holds a success flag and error messages. AllErrors joins each error followed by "\r\n" and gives
 * an empty string when there are none. IsSuccess starts true and is not changed when errors are
 * added.
 */
using System.Collections.Generic;

namespace BrariLor.Validations
{
    public class ValidationResult
    {
        public bool IsSuccess { get; set; } = true;
        public List<string> Errors { get; set; } = new();
        public string AllErrors { get
            {
                var res = string.Empty;
                foreach(var item in Errors)
                {
                    res += item + "\r\n";
                }
                return res; 
            } }
    }
}

/*
 * Event arguments that carry one string, set once when constructed.
 */
using System;

namespace CalnoTia {
    public class BCEventArgs : EventArgs {
        public string Data;

        public BCEventArgs(string data) {
            Data = data;
        }
    }
}

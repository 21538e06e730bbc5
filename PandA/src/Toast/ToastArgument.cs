/*
 * Parses an activation argument string of key=value pairs joined by '&' into a string dictionary.
 * The dictionary exposes the toastId entry, which the notification manager uses to find every
 * callback of one toast.
 */
using System;
using System.Collections.Generic;

namespace PandA.Toast
{
    public sealed class ToastArgument : Dictionary<string, string>
    {
        public string ToastId
        {
            // Returns null when the argument has no toastId key.
            get => TryGetValue("toastId", out var v) ? v : null;
            set => base["toastId"] = value;
        }

        public static implicit operator ToastArgument(string arg)
        {
            var dict = new ToastArgument();
            var args = arg.Split('&');
            foreach (var item in args)
            {
                var kv = item.Split('=');
                // Each pair is split on '=', so "toastId=1A&buttonId=3C" yields toastId→1A and
                // buttonId→3C.
                dict.Add(kv[0], kv[1]);
            }
            return dict;
        }
    }
}

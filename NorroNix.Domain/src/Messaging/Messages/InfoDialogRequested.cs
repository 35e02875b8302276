/*
 * Carries the title, text, button labels and optional async callbacks for a two-button info dialog
 * as an IMessage.
 */
using System;
using System.Threading.Tasks;

namespace NorroNix.Domain.Messaging.Messages
{
    public class InfoDialogRequested : IMessage
    {
        public Func<Task>? PrimaryButtonCallback { get; set; }
        public Func<Task>? SecondaryButtonCallback { get; set; }
        public bool InvertedButtons { get; set; } = false;
        /// <summary>
        /// These strings are set to null!, so they stay null until a sender assigns them.
        /// </summary>
        public string Message { get; set; } = null!;
        public string PrimaryButtonContent { get; set; } = null!;
        public string SecondaryButtonContent { get; set; } = null!;
        public string Title { get; set; } = null!;
    }
}

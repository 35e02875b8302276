/*
 * Describes a dialog as a mutable IMessage. It holds a title, message text, two button labels with
 * async Func<Task> callbacks, a flag that swaps the buttons and a don't-show-again flag.
 * Everything is filled in through setters.
 */
using System;
using System.Threading.Tasks;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class InfoDialogMessage : IMessage
    {
        /// <summary>
        /// Null unless a sender sets it, because no constructor assigns either callback.
        /// </summary>
        public Func<Task> PrimaryButtonCallback { get; set; }

        public Func<Task> SecondaryButtonCallback { get; set; }

        public bool InvertedButtons { get; set; }

        public string Message { get; set; }

        public string PrimaryButtonContent { get; set; }

        public string SecondaryButtonContent { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Explicitly defaults to Unknown, while every other property starts at its type's default.
        /// </summary>
        public ChoiceToRememberType ChoiceToRememberType { get; set; } = ChoiceToRememberType.Unknown;

        public bool DontShowThisMessageAgainChecked { get; set; }
    }
}

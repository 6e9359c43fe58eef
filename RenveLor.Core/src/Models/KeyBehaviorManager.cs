/*
 * Maps key presses to actions. Behaviors are registered with a key and optional modifier flags and
 * stored in insertion order; on a key event, the first behavior whose condition matches runs. A
 * KeyCondition field left null acts as a wildcard, so a key-only registration matches that key
 * under any modifiers. Registration throws when a stored condition already matches the new one.
 */
using MvvmCross.Commands;
using ScanCanvas;
using ScanCanvas.Structures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenveLor.Core.Models
{
    public class KeyBehaviorManager
    {
        /// <summary>
        /// Searched front to back, so earlier registrations win when several conditions match an
        /// event.
        /// </summary>
        List<KeyBehavior> keyDownBehaviorList;

        public KeyBehaviorManager()
        {
            keyDownBehaviorList = new List<KeyBehavior>();
        }

        public void AddBehavior(SCKey key, bool ctrl, bool shift, MvxCommand command)
        {
            // The argument order differs from the overload it calls, and Alt is fixed to false
            // here.
            AddBehavior(key, command.Execute, ctrl, shift);
        }
        public void AddBehavior(SCKey key, Action action, bool ctrl, bool shift, bool alt = false)
        { 
            // Repeat is passed as null, and since no registration sets IsRepeat, every stored
            // condition accepts any repeat value.
            if (AlreadyExistKeyBehaivior(key, ctrl, shift, alt))
            {
                throw new ArgumentException("Same key already exist.");
            }
            // The action is wrapped so the event arguments are dropped.
            keyDownBehaviorList.Add(new KeyBehavior(new KeyCondition(key, ctrl, shift, alt), (_) => { action(); }));
        }
        public void AddBehavior(SCKey key, Action<SCKeyEventArgs> action)
        {
            // With all modifiers null, only a stored condition with null modifiers matches,
            // because a stored true or false never equals null. Example: key-only S after Ctrl+S
            // is accepted, while Ctrl+S after key-only S throws.
            if (AlreadyExistKeyBehaivior(key))
            {
                throw new ArgumentException("Same key already exist.");
            }
            keyDownBehaviorList.Add(new KeyBehavior(new KeyCondition(key), action));
        }

        public void InvokeKeyAction(SCKeyEventArgs e)
        {
            // Nothing happens when no condition matches.
            keyDownBehaviorList.FirstOrDefault(elem => elem.KeyCondition.IsMatch(e))?.Action?.Invoke(e);
        }

        private bool AlreadyExistKeyBehaivior(SCKey key, bool? ctrl = null, bool? shift = null, bool? alt = null, bool? repeat = null)
        {
            return keyDownBehaviorList.Any(elem => elem.KeyCondition.IsMatch(key, ctrl, shift, alt, repeat));
        }

        class KeyBehavior
        {
            public KeyCondition KeyCondition { get; private set; }
            public Action<SCKeyEventArgs> Action { get; private set; }

            public KeyBehavior(KeyCondition keyCondition, Action<SCKeyEventArgs> action)
            {
                KeyCondition = keyCondition;
                Action = action;
            }
        }
    }

    public class KeyCondition
    {
        public SCKey Key { get; private set; }
        public bool? Ctrl { get; private set; }
        public bool? Shift { get; private set; }
        public bool? Alt { get; private set; }
        public bool? IsRepeat { get; private set; }

        public KeyCondition(SCKey key, bool? ctrl = null, bool? shift = null, bool? alt = null, bool? repeat = null)
        {
            Key = key;
            Ctrl = ctrl;
            Shift = shift;
            Alt = alt;
            IsRepeat = repeat;
        }

        public bool IsMatch(SCKey key, bool? ctrl, bool? shift, bool? alt, bool? repeat)
        {
            // A stored null field skips its check; a stored value must equal the argument exactly,
            // so a null argument never matches a stored true or false.
            return key == Key && (Ctrl == null || ctrl == Ctrl) && (Shift == null || shift == Shift) && (Alt == null || alt == Alt) && (IsRepeat == null || repeat == IsRepeat);
        }

        public bool IsMatch(SCKeyEventArgs e)
        {
            return IsMatch(e.Key, e.Ctrl, e.Shift, e.Alt, e.IsRepeat);
        }
    }
}

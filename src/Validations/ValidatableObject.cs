/*
 * Holds a value of type T together with a list of rules, and tracks whether that value last passed
 * them. Validate runs each rule's Check against the current Value, collects the messages of the
 * failing rules into Errors, and sets IsValid to whether none failed. Value, Errors and IsValid
 * raise PropertyChanged only when given a different value. Setting Value does not revalidate, so
 * callers must call Validate themselves. Equality and hashing go by Value alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalvalia.Validations
{
    public class ValidatableObject<T> : IValidity, INotifyPropertyChanged
    {
        private readonly List<IValidationRule<T>> _validations;
        private List<String> _errors;
        private T _value;
        private bool _isValid;

        public event PropertyChangedEventHandler PropertyChanged;

        public List<IValidationRule<T>> Validations
        {
            get
            {
                return _validations;
            }
        }

        public List<String> Errors
        {
            get { return _errors; }
            set
            {
                // List equality here is by reference, so every new list assigned raises the
                // change, even one with the same messages.
                if (Equals(_errors, value))
                    return;
                _errors = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Errors)));
            }
        }

        public T Value
        {
            get { return _value; }
            set
            {
                if (Equals(_value, value))
                    return;
                _value = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (_isValid == value)
                    return;

                _isValid = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsValid)));
            }
        }

        public ValidatableObject()
        {
            // A new object with no rules reads as valid before Validate is ever called.
            IsValid = true;
            Errors = new List<string>();
            _validations = new List<IValidationRule<T>>();
        }

        public bool Validate()
        {
            // Empties the list handed out earlier in place, so anyone holding that old reference
            // sees it empty.
            Errors.Clear();
            // The query is deferred; ToList below runs each rule once, in list order. With two
            // rules where only the second fails, Errors ends up holding just the second rule's
            // message and IsValid becomes false.
            IEnumerable<string> errors = _validations.Where(v => !v.Check(Value)).Select(v => v.ValidationMessage);

            Errors = errors.ToList();

            IsValid = !Errors.Any();

            return this.IsValid;
        }

        public override bool Equals(object obj)
        {
            ValidatableObject<T> other = obj as ValidatableObject<T>;
            if (other == null)
                return false;
            // Equals and GetHashCode both depend only on Value, so objects with equal values hash
            // alike whatever their rules or errors.
            return Equals(this.Value, other.Value);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<T>.Default.GetHashCode(Value);
        }

        public override string ToString()
        {
            // A null Value gives null rather than an empty string.
            return Value?.ToString();
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, eventArgs);
            }
        }
    }
}

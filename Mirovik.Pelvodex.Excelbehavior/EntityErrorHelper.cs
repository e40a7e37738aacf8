/*
 * Keeps validation messages for each property name and creates the dictionary lazily when the
 * first error is added. Each property maps to an ObservableCollection, so a list returned by
 * GetErrors keeps reflecting later adds and clears for that property. HasErrors is true when any
 * property's list is non-empty; cleared properties stay behind as empty keys.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;

namespace Mirovik.Pelvodex.Excelbehavior
{
    public class EntityErrorHelper
    {
        Dictionary<string, ObservableCollection<string>> _validationErrors;

        public void AddError(string propertyName, string error)
        {
            if (_validationErrors == null)
            {
                _validationErrors = new Dictionary<string, ObservableCollection<string>>();
            }
            if (!_validationErrors.ContainsKey(propertyName))
            {
                _validationErrors.Add(propertyName, new ObservableCollection<string>());
            }
            // Duplicates are allowed: adding the same text twice stores it twice.
            _validationErrors[propertyName].Add(error);
        }

        public void ClearError(string propertyName)
        {
            if (_validationErrors != null && _validationErrors.ContainsKey(propertyName))
            {
                // The list is emptied rather than removed, so collections already returned by
                // GetErrors see the change.
                _validationErrors[propertyName].Clear();
            }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            if (!string.IsNullOrEmpty(propertyName) &&
                _validationErrors != null &&
                _validationErrors.ContainsKey(propertyName))
            {
                return _validationErrors[propertyName];
            }
            else
            {
                // Returns null, not an empty list, for an empty or unknown name and before any
                // error has been added.
                return null;
            }
        }

        public bool HasErrors
        {
            get
            {
                if (_validationErrors != null)
                {
                    foreach (var v in _validationErrors.Keys)
                    {
                        if (_validationErrors[v].Count > 0)
                            return true;
                    }
                }
                return false;
            }
        }
    }
}

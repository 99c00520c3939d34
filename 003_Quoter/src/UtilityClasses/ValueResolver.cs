using System;
using System.Threading.Tasks;

namespace Quoter.UtilityClasses
{
    /// <summary>
    /// A helper class to provide support for a property that load ancillary data from a backing service
    /// value can be accessed synchronously via the Value property, or asynchronously via the ValueAsync property.
    /// Both properties may be databound.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ValueResolver<T> : System.ComponentModel.INotifyPropertyChanged where T : class
    {
        internal T _Value;

        private bool _Resolving = false;
        private bool _Resolved = false;
        private bool _Failed = false;

        /// <summary>
        /// Reset increases this, so an async resolve started earlier throws away its result.
        /// </summary>
        private int _Version = 0;

        internal abstract T ResolveValue();

        internal abstract Task<T> ResolveValueAsync();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        public bool Resolving
        {
            get
            {
                return _Resolving;
            }
            set
            {
                _Resolving = value;
                OnPropertyChanged("Resolving");
            }
        }

        public bool Resolved
        {
            get
            {
                return _Resolved;
            }
            set
            {
                _Resolved = value;
                OnPropertyChanged("Resolved");
            }
        }

        public bool Failed
        {
            get
            {
                return _Failed;
            }

            set
            {
                _Failed = value;
                OnPropertyChanged("Failed");
            }
        }

        /// <summary>
        /// Blocking access to the item. It is preferable to use the async version
        /// if this is being used as a databinding target
        /// </summary>
        public T Value
        {
            get
            {
                // Fetches once until Reset; a failed fetch also counts as resolved, so it is not
                // retried and the previous value stays.
                if (!_Resolved)
                {
                    Failed = false;
                    Resolved = false;
                    Resolving = true;
                    try
                    {
                        // Assigns the field directly, so a synchronous resolve raises no Value
                        // notification.
                        _Value = ResolveValue();
                    }
                    catch (Exception)
                    {
                        Failed = true;
                    }
                    finally
                    {
                        Resolving = false;
                        Resolved = true;
                    }
                }
                return _Value;
            }
            set
            {
                if (!Object.Equals(_Value, value))
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                    OnPropertyChanged("ValueAsync");
                }
            }
        }

        /// <summary>
        /// Async access to the item. This will initiate a resolve, the get will return default until
        /// the result (if any) is ready, at which time a notification will be sent. if the resolve has already
        /// been intiated an async method will quietly poll for the result, raising the notify PropertyChanged event
        /// when the result if available.
        /// </summary>
        public T ValueAsync
        {
            get
            {
                // A null value with no resolve running starts one; the getter returns null
                // straight away.
                if (_Value == null && !Resolved && !Resolving)
                {
                    var version = _Version;
                    // Set before the task starts, so repeated reads during binding do not start a
                    // second fetch.
                    Resolving = true;
                    Task.Run(async () =>
                    {
                        // If Reset ran before the task started, this fetch is abandoned.
                        if (version != _Version)
                            return;
                        Resolved = false;
                        Failed = false;
                        Resolving = true;
                        try
                        {
                            var newValue = await ResolveValueAsync();
                            if (version == _Version)
                            {
                                // Goes through the Value setter, so both Value and ValueAsync
                                // notify on the worker thread.
                                Value = newValue;
                            }
                        }
                        catch (Exception)
                        {
                            if (version == _Version)
                            {
                                Failed = true;
                            }
                        }
                        finally
                        {
                            if (version == _Version)
                            {
                                Resolved = true;
                                Resolving = false;
                            }
                        }
                    });

                }
                return _Value;
            }

            set
            {
                if (!Object.Equals(_Value, value))
                {
                    _Value = value;
                    OnPropertyChanged("ValueAsync");
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Returns the resolver to its unfetched state; the next ValueAsync read starts a new
        /// fetch.
        /// </summary>
        internal void Reset()
        {
            _Version++;
            // Value notifies only when the value changes, so the explicit notifications below make
            // sure bindings re-read.
            Value = default(T);
            Resolved = false;
            Resolving = false;
            Failed = false;
            OnPropertyChanged("Value");
            OnPropertyChanged("ValueAsync");
        }

        /// <summary>
        /// Sets the value from outside and marks it resolved, so neither getter fetches afterwards.
        /// </summary>
        internal void SetValue(T value)
        {
            Value = value;
            Resolved = true;
            Failed = false;
            Resolving = false;
        }

        internal bool ValueIsNull()
        {
            return _Value == null;
        }
    }
}

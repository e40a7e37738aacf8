/*
 * Models an employee row whose setters store the new value and then raise PropertyChanged through
 * a handler field that the custom event accessors update without locks. The constructor subscribes
 * the object to its own event, so setting Name to an empty string throws from inside the setter.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace TestBatchInput
{
    public class Employee : INotifyPropertyChanged
    {
        private string NameField;
        private PropertyChangedEventHandler propertyChangedHandler;

        [DataMember]
        public string Name
        {
            get
            {
                return this.NameField;
            }
            set
            {
                // Compares by reference, so an equal string held in a different instance is still
                // stored and still raises a notification.
                if (!object.ReferenceEquals(this.NameField, value))
                {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Reads the field once, so a concurrent removal between the null check and the call
            // cannot leave a null delegate to invoke.
            PropertyChangedEventHandler eventHandler = this.propertyChangedHandler;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // If another thread replaced the field after it was read, CompareExchange returns
                // that newer value and the combine is retried on it.
                PropertyChangedEventHandler snapshot = this.propertyChangedHandler;
                PropertyChangedEventHandler expected;
                do
                {
                    expected = snapshot;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(expected, value);
                    snapshot = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, combined, expected);
                }
                while (snapshot != expected);
            }
            remove
            {
                PropertyChangedEventHandler snapshot = this.propertyChangedHandler;
                PropertyChangedEventHandler expected;
                do
                {
                    expected = snapshot;
                    PropertyChangedEventHandler subtracted = (PropertyChangedEventHandler)Delegate.Remove(expected, value);
                    snapshot = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, subtracted, expected);
                }
                while (snapshot != expected);
            }
        }

        public Employee()
        {
            // Subscribed first, so this check runs before handlers added later, and when it throws
            // those handlers are not called.
            this.PropertyChanged += new PropertyChangedEventHandler(Employee_PropertyChanged);
        }

        void Employee_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (propertyName != null)
            {
                if (propertyName != "Name")
                {
                    return;
                }
                // Runs after the setter has already stored the value, so an empty name stays
                // assigned even though the set throws.
                if (this.Name.Length < 1)
                {
                    throw new Exception("必须输入姓名。");
                }
            }
        }
        private  int IndexField;
        public int Index
        {
            get
            {
                return this.IndexField;
            }
            set
            {
                if (!object.ReferenceEquals(this.IndexField, value))
                {
                    this.IndexField = value;
                    this.RaisePropertyChanged("Index");
                }
            }
        }

    }
    /// <summary>
    /// Has no members; [DataMember] above binds to this class within the namespace.
    /// </summary>
    internal class DataMemberAttribute : Attribute
    {
        public DataMemberAttribute()
        {
        }
    }

}

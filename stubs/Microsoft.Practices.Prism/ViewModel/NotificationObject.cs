// Stand-in for Prism 4 (Microsoft.Practices.Prism.ViewModel): a base class raising PropertyChanged.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Microsoft.Practices.Prism.ViewModel
{
    /// <summary>Base of objects that tell of their property changes.</summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(params string[] propertyNames)
        {
            if (propertyNames == null) throw new ArgumentNullException("propertyNames");
            foreach (var name in propertyNames) RaisePropertyChanged(name);
        }

        /// <summary>Raises the change of the property named by () => Property.</summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var member = propertyExpression == null ? null : propertyExpression.Body as MemberExpression;
            if (member == null) throw new ArgumentException("The expression is not a property access.", "propertyExpression");
            RaisePropertyChanged(member.Member.Name);
        }
    }
}

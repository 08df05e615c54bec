/*
 * Defines document states and the base entity that tracks changes, collects validation messages
 * and stores itself through NHibernate. A snapshot of the stored properties is taken at creation,
 * after every store and on AcceptChanges. AnyPropertyChanged compares current values against this
 * snapshot, and CancelChanges copies it back. Save and Confirm both end in Store, which runs
 * BeforeStore, writes and flushes inside a SessionHandler, and then retakes the snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Mercury.Framework
{
    public enum EntityState
    {
        New = 0,
        /// <summary>Stored and not confirmed: a suspended (Taligh) document.</summary>
        Chap = 1,
        /// <summary>A stored document as the screens name it: confirmed (the tax portal sends sales in this state).</summary>
        Saved = 3,
        /// <summary>
        /// Saved, Confirmed and Tasvieh share the value 3, as Canceled and Ebtal share 5. They
        /// therefore compare equal, and a switch can have only one case per value.
        /// </summary>
        Confirmed = 3,
        Tasvieh = 3,
        Closed = 4,
        Canceled = 5,
        Ebtal = 5,
        Deleted = 6
    }

    /// <summary>
    /// Base of every stored entity: the key, the document state, validation errors and warnings,
    /// change buffering, and storing through the ambient session.
    /// </summary>
    public abstract class EntityObject : INotifyPropertyChanged, IDataErrorInfo
    {
        Dictionary<string, object> _snapshot;

        public virtual int ID { get; set; }
        public virtual EntityState State { get; set; }
        public virtual DateTime? ConfirmDate { get; set; }
        [Transient] public string ConfirmDateString => ConfirmDate.HasValue ? Forooshgah.Helper.PersianDateUtil.GetPersianDate(ConfirmDate.Value) : "";

        [Transient] public Dictionary<string, string> PropertyErrors { get; } = new Dictionary<string, string>();
        [Transient] public Dictionary<string, string> PropertyWarnings { get; } = new Dictionary<string, string>();
        [Transient] public bool IsValid => PropertyErrors.Count == 0;
        [Transient] public virtual bool IsSemanticallyValid => true;
        [Transient] public string Errors => string.Join(Environment.NewLine, PropertyErrors.Values);

        bool? _uiItem;
        /// <summary>The entity's check mark in a list where the user picks some.</summary>
        [Transient] public bool? UIItem
        {
            get => _uiItem;
            set { _uiItem = value; OnPropertyChanged(nameof(UIItem)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public void SetPropertyError(string property, string error)
        {
            // A null or empty message removes the entry, so a validator clears a property's error
            // by setting it to empty.
            if (string.IsNullOrEmpty(error)) PropertyErrors.Remove(property);
            else PropertyErrors[property] = error;
        }

        public void SetPropertyWarning(string property, string warning)
        {
            if (string.IsNullOrEmpty(warning)) PropertyWarnings.Remove(property);
            else PropertyWarnings[property] = warning;
        }

        /// <summary>Clears and recomputes errors and warnings.</summary>
        public virtual void Validate()
        {
            PropertyErrors.Clear();
            PropertyWarnings.Clear();
            OnValidate();
        }

        protected virtual void OnValidate() { }

        public virtual void AfterCreation()
        {
            State = EntityState.New;
            // Starts a new entity as unchanged. Without a snapshot, AnyPropertyChanged reports
            // true for as long as ID is 0.
            TakeSnapshot();
        }

        internal void TakeSnapshot()
        {
            _snapshot = StoredValues();
            _changed = false;
        }

        Dictionary<string, object> StoredValues() => StoredProperties(GetType()).ToDictionary(p => p.Name, p => p.GetValue(this));

        /// <summary>
        /// Counts only readable, writable, non-indexed, non-Transient properties of the runtime
        /// type, and skips every IEnumerable except string. A byte[] or IList property therefore
        /// never affects change tracking, while a reference to another entity does.
        /// </summary>
        internal static IEnumerable<PropertyInfo> StoredProperties(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(TransientAttribute), true)
                            && (p.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(p.PropertyType)));

        bool _changed;

        /// <summary>Whether a stored property differs from the snapshot; set false to take the current values as unchanged.</summary>
        [Transient] public bool AnyPropertyChanged
        {
            // The explicit flag wins. Without a snapshot, only an unstored entity counts as
            // changed. Otherwise each value is compared with Equals, which EntityObject does not
            // override, so an entity reference counts as changed only when it points to a
            // different object.
            get => _changed || (_snapshot == null ? ID == 0 : StoredValues().Any(kv => !Equals(kv.Value, _snapshot[kv.Key])));
            set { if (value) _changed = true; else TakeSnapshot(); }
        }

        public void BeginChanges() => TakeSnapshot();

        public void AcceptChanges() => TakeSnapshot();

        public void CancelChanges()
        {
            // Without a snapshot there is nothing to restore. Otherwise every stored property is
            // set back, including ID and State.
            if (_snapshot == null) return;
            foreach (var p in StoredProperties(GetType()))
                p.SetValue(this, _snapshot[p.Name]);
        }

        /// <summary>Stores the entity (and what it cascades to) in the ambient session.</summary>
        public virtual void Save()
        {
            // Only a New entity moves to Chap; other states are kept, so saving a confirmed
            // document leaves it confirmed.
            if (State == EntityState.New) State = EntityState.Chap;
            Store();
        }

        protected virtual void BeforeStore() { }

        protected void Store()
        {
            // BeforeStore runs before the session sees the entity, so subclasses can copy buffered
            // edits into stored properties first.
            BeforeStore();
            using (var sh = new SessionHandler())
            {
                var s = sh.Session.NHSession;
                // A new entity, or one this session already holds, is saved directly. A detached
                // stored entity is merged, which copies its state onto the session's instance
                // rather than attaching this object.
                if (ID == 0 || s.Contains(this)) s.SaveOrUpdate(this);
                else s.Merge(this);
                sh.Session.Flush();
            }
            // Reached only when the flush did not throw, so a failed store leaves the entity still
            // reporting its changes.
            TakeSnapshot();
        }

        /// <summary>Validates, runs the entity's own confirmation and stores it.</summary>
        public virtual void Confirm(object parameter = null)
        {
            Validate();
            // Throws with all error messages joined by new lines, before OnConfirm runs or any
            // state changes.
            if (!IsValid) throw new ValidationException(Errors);
            OnConfirm();
            State = EntityState.Confirmed;
            if (ConfirmDate == null) ConfirmDate = DateTime.Now;
            // Calls Store rather than Save, so Save's New-to-Chap step is bypassed and the
            // Confirmed state stays as set.
            Store();
        }

        protected virtual void OnConfirm() { }

        public virtual void Delete()
        {
            // An entity with ID 0 was never stored, so nothing is deleted and no session is
            // opened.
            if (ID == 0) return;
            using (var sh = new SessionHandler())
            {
                sh.Session.Delete(this);
                sh.Session.Flush();
            }
        }

        string IDataErrorInfo.Error => Errors;
        /// <summary>
        /// Returns null for a property with no error, which WPF binding treats as valid.
        /// </summary>
        string IDataErrorInfo.this[string columnName] => PropertyErrors.TryGetValue(columnName, out var e) ? e : null;
    }
}

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using draraLix.Collections.ObjectModel;
using draraLix.ComponentModel;
using Xunit;

namespace draraLix.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void ObservableDictionaryReportsEachChangeWithItsEntries()
        {
            var dictionary = new ObservableDictionary<string, int>();
            var changes = new List<string>();
            string Items(System.Collections.IList items) => items == null ? "" : string.Join(",", System.Linq.Enumerable.Cast<object>(items));
            dictionary.CollectionChanged += (s, e) => changes.Add(e.Action + " " + Items(e.NewItems) + " " + Items(e.OldItems));
            dictionary.Add("a", 1);
            dictionary["b"] = 2;
            dictionary["a"] = 3;
            Assert.True(dictionary.Remove("b"));
            Assert.Throws<ArgumentException>(() => dictionary.Add("a", 4));
            dictionary.Clear();
            Assert.Equal(new[] { "Add [a, 1] ", "Add [b, 2] ", "Replace [a, 3] [a, 1]", "Remove  [b, 2]", "Reset  " }, changes);
        }

        [Fact]
        public void ExtendedCollectionLetsHandlersVetoAddsAndRemoves()
        {
            var list = new ExtendedObservableCollection<string>();
            var events = new List<string>();
            list.ItemAdding += (s, e) => e.Cancel = e.Subject.StartsWith("x");
            list.ItemRemoving += (s, e) => e.Cancel = e.Subject == "keep";
            list.ItemAdded += (s, e) => events.Add("+" + e.Subject);
            list.ItemRemoved += (s, e) => events.Add("-" + e.Subject);
            ((IBindingList)list).ListChanged += (s, e) => events.Add(e.ListChangedType + "@" + e.NewIndex);

            list.Add("keep");
            list.Add("xvetoed");
            list.Insert(0, "first");
            Assert.False(list.Remove("keep"));
            Assert.True(list.Remove("first"));
            Assert.Equal(new[] { "keep" }, list);
            Assert.Equal(new[] { "+keep", "ItemAdded@0", "+first", "ItemAdded@0", "-first", "ItemDeleted@0" }, events);

            list.BeginInit();
            list.Add("xsilent");
            list.RemoveAt(0);
            list.EndInit();
            Assert.Equal(new[] { "xsilent" }, list);
            Assert.Equal(6, events.Count);
            Assert.Throws<ArgumentOutOfRangeException>(() => list.RemoveAt(5));
        }

        class Person : PropertyValueChangedDistributor
        {
            string _name = "Ann";
            public string Name
            {
                get => _name;
                set { string old = _name; _name = value; NotifyPropertyValueChanged(this, nameof(Name), old, value); }
            }
        }

        [Fact]
        public void DistributorSendsSubjectNameAndBothValues()
        {
            var person = new Person();
            ObjectPropertyChangedEventArgs seen = null;
            object sender = null;
            person.PropertyValueChanged += (s, e) => { sender = s; seen = e; };
            person.Name = "Bob";
            Assert.Same(person, sender);
            Assert.Same(person, seen.Subject);
            Assert.Equal(("Name", "Ann", "Bob"), (seen.PropertyName, (string)seen.OldValue, (string)seen.NewValue));
        }

        class FixedClock : TimeProvider
        {
            public override DateTimeOffset UtcNow => new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.Zero);
        }

        [Fact]
        public void TimeProviderCanBeReplacedAndReset()
        {
            TimeProvider.Set(new FixedClock());
            try
            {
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), TimeProvider.Current.UtcNow.UtcDateTime);
                Assert.Equal(TimeProvider.Current.UtcNow, TimeProvider.Current.Now);
                Assert.Equal(TimeZoneInfo.Local.GetUtcOffset(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc)), TimeProvider.Current.Now.Offset);
            }
            finally { TimeProvider.Reset(); }
            Assert.IsType<DefaultTimeProvider>(TimeProvider.Current);
            Assert.True(System.Math.Abs((TimeProvider.Current.UtcNow - DateTimeOffset.UtcNow).TotalSeconds) < 5);
        }
    }
}

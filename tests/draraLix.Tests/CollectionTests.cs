using System;
using System.Collections.Generic;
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
        public void ExtendedCollectionReplacesByIndexAndReportsEachChange()
        {
            var list = new ExtendedObservableCollection<string> { "a", "b", "c" };
            var changes = new List<string>();
            list.ItemAdded += (s, e) => changes.Add("+" + e.Subject);
            list.ListChanged += (s, e) => changes.Add(e.ListChangedType + " " + e.NewIndex);
            list.RemoveAt(2);
            list[0] = "x";
            ((System.Collections.IList)list)[1] = "y";
            ((System.Collections.IList)list).Add("z");
            Assert.Equal(new[] { "x", "y", "z" }, list);
            Assert.Equal(new[] { "ItemDeleted 2", "ItemDeleted 0", "+x", "ItemAdded 0", "ItemDeleted 1", "+y", "ItemAdded 1", "+z", "ItemAdded 2" }, changes);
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

        [Fact]
        public void DistributorStaysSilentWhileEventsAreTurnedOff()
        {
            var person = new Person { FirePropertyValueChangedEvents = false };
            int seen = 0;
            person.PropertyValueChanged += (s, e) => seen++;
            person.Name = "Bob";
            Assert.Equal(0, seen);
        }
    }
}

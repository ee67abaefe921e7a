using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuaraTro.Utilities;
using Xunit;

namespace Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void RetryStopsAtFirstSuccessAndRetryThrowerSwallowsUntilTheLastTry()
        {
            int calls = 0;
            Assert.True(Small.Retry(5, () => ++calls == 3));
            Assert.Equal(3, calls);
            calls = 0;
            Assert.False(Small.RetryThrower(3, () => { calls++; throw new TimeoutException(); }));
            Assert.Equal(3, calls);
        }

        [Fact]
        public void FilterExceptionsRethrowsOnlyUnlistedTypes()
        {
            var listed = new List<Type> { typeof(TimeoutException) };
            Small.FilterExceptions(new TimeoutException(), listed);
            Assert.Throws<InvalidOperationException>(() => Small.FilterExceptions(new InvalidOperationException(), listed));
        }

        [Serializable] public abstract class Base { public int X; }
        [Serializable] public class Derived : Base { public string Name; }

        [Fact]
        public void SerializationKeepsSubclassesInAList()
        {
            var text = Serialization.SerializeToString(new List<Base> { new Derived { X = 7, Name = "a" } });
            var back = Serialization.Deserialize<List<Base>>(text);
            Assert.Equal("a", Assert.IsType<Derived>(Assert.Single(back)).Name);
            Assert.Equal(7, back[0].X);
        }

        [Fact]
        public void QueueStreamReadsOnlyWhatWasQueued()
        {
            var q = new QueueStream();
            q.Write(new byte[] { 1, 2, 3 }, 0, 3);
            var buf = new byte[5];
            Assert.Equal(2, q.Read(buf, 0, 2));
            Assert.Equal(1, q.Length);
            q.ClearQueue();
            Assert.Equal(0, q.Read(buf, 0, 5));
        }

        [Fact]
        public void HexConversionsRoundTrip()
        {
            Assert.Equal(new byte[] { 0x0A, 0xBC }, Converter.HexStr2Bytes("ABC"));
            Assert.Equal("0x0A 0xBC", Converter.Bytes2HexStr(new byte[] { 0x0A, 0xBC }, true));
            Assert.Equal("0A BC", Converter.Bytes2HexStr(new byte[] { 0x0A, 0xBC }, false));
        }

        [Fact]
        public void SortableBindingListSortsByProperty()
        {
            var list = new SortableBindingList<Version> { new Version(2, 0), new Version(1, 5) };
            ((IBindingList)list).ApplySort(TypeDescriptor.GetProperties(typeof(Version))["Minor"], ListSortDirection.Descending);
            Assert.Equal(new Version(1, 5), list[0]);
        }

        [Fact]
        public void TextsFromTheUtilitiesStrings()
        {
            Assert.Equal("5m 30s", Small.FormatTime(330));
            Assert.Equal("less than 1 second", Small.FormatTime(0));
            var e = new VersionException("Project file.", new Version(1, 0), new Version(2, 0), new Version(3, 0));
            Assert.Contains("1.0", e.Message);
            Assert.Contains("3.0", e.Message);
        }
    }
}

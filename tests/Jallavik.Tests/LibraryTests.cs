/*
 * Exercises the shared add-in library directly, without a host: contact field access and copying,
 * the one-based appointment and task lists, store names looked up by database ID, icon loading
 * from a stream, the contact cache's detail search, logger disposal and the cache's XML round
 * trip. Each test builds its own objects. The one test that touches disk uses a fresh temp file
 * and deletes it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ECtiClientLib;
using Jallavik.Client.DatabaseAddinCommons;
using Jallavik.Shared.Common;
using Xunit;

namespace Jallavik.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void ContactFieldsAndCopyToCarryCustomAndBinaryFields()
        {
            // PrivateContact is an int property, so GetFieldValue below returns it as the string
            // "1". Unknown names return an empty string rather than null.
            var source = new COMContact { LastName = "Muster", EMail2 = "b@example.org", PrivateContact = 1 };
            source.SetFieldValue("Nickname", "Maxi");
            source.SetBinaryFieldValue("jpegPhoto", new byte[] { 1, 2, 3 });
            // A value that is not a byte array is dropped, so reading "ignored" back gives null.
            source.SetBinaryFieldValue("ignored", "not bytes");

            Assert.Equal("Maxi", source.GetFieldValue("Nickname"));
            Assert.Equal("Muster", source.GetFieldValue("LastName"));
            Assert.Equal("1", source.GetFieldValue("PrivateContact"));
            Assert.Equal("", source.GetFieldValue("NoSuchField"));
            Assert.Null(source.GetBinaryFieldValue("ignored"));

            var target = new COMContact();
            // CopyTo carries the typed properties and also the named custom and binary fields, as
            // the Nickname and jpegPhoto checks show.
            source.CopyTo(target);
            Assert.Equal("Muster", target.LastName);
            Assert.Equal("b@example.org", target.EMail2);
            Assert.Equal(1, target.PrivateContact);
            Assert.Equal("Maxi", target.GetFieldValue("Nickname"));
            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])target.GetBinaryFieldValue("jpegPhoto"));
        }

        [Fact]
        public void ListsCountFromOneAndRaiseAnAutomationErrorOutside()
        {
            var appointments = new COMAppointmentsList();
            var first = new Client.DatabaseAddinCommons.COMAppointment { Subject = "first" };
            appointments.Add(first);
            // Indexes start at 1, and both 0 and Count+1 must raise a COMException.
            Assert.Same(first, appointments[1]);
            Assert.ThrowsAny<COMException>(() => appointments[0]);
            Assert.ThrowsAny<COMException>(() => appointments[2]);

            var tasks = new COMTasksList();
            var task = new COMTask();
            tasks.Add(task);
            Assert.Same(task, tasks[1]);
            Assert.ThrowsAny<COMException>(() => tasks[0]);
            Assert.ThrowsAny<COMException>(() => tasks[2]);
        }

        [Fact]
        public void EntryIdStoreNamesFollowTheDatabaseId()
        {
            // The ID is trimmed and compared without regard to case. DB39 and DB38 have fixed
            // store names, any other ID becomes "PCDB " plus the upper-cased ID, and a blank ID
            // gives an empty string.
            Assert.Equal("PCDB Google AddIn", Constants.GetEntryStoreIDFromDBID(" db39 "));
            Assert.Equal("PCDB WindowsContacts AddIn", Constants.GetEntryStoreIDFromDBID("DB38"));
            Assert.Equal("PCDB DB77", Constants.GetEntryStoreIDFromDBID("db77"));
            Assert.Equal("", Constants.GetEntryStoreIDFromDBID("  "));
        }

        [Fact]
        public void IconsAreReadFromAnIcoFile()
        {
            var ico = new MemoryStream();
            var w = new BinaryWriter(ico);
            // ICO header: reserved 0, type 1 for icon, image count 2.
            w.Write((short)0); w.Write((short)1); w.Write((short)2);
            var images = new[] { new byte[] { 16, 16, 16 }, new byte[] { 32, 32, 32, 32 } };
            // Image data starts after the 6-byte header and two 16-byte directory entries, so at
            // 38. The first image fills 38 to 40 and the second starts at 41.
            int offset = 6 + 2 * 16;
            foreach (var image in images)
            {
                // Directory entry: the width is taken from the image's first byte, and height,
                // colour count and reserved are 0. Then come planes 1, 32 bits per pixel, the byte
                // size and the offset.
                w.Write(image[0]); w.Write((byte)0); w.Write((byte)0); w.Write((byte)0);
                w.Write((short)1); w.Write((short)32);
                w.Write(image.Length); w.Write(offset);
                offset += image.Length;
            }
            foreach (var image in images)
                w.Write(image);
            ico.Position = 0;

            var icons = SharedFunctions.LoadIconsFromStream(ico);
            // The result is two-dimensional: the second index picks the image, row 0 holds its
            // width and row 1 its bytes. So (0,1) is 32 for the second image.
            Assert.Equal(2, icons.GetLength(1));
            Assert.Equal((byte)32, icons.GetValue(0, 1));
            Assert.Equal(images[1], (byte[])icons.GetValue(1, 1));
        }

        [Fact]
        public void DetailSearchByUserNamePassesOverContactsWithoutThatField()
        {
            var cache = new AddinContactsCache(null, null);
            cache.Add(new COMContact { DisplayName = "Max Muster", EMail = "max@example.org" });
            cache.Add(new COMContact { DisplayName = "Ole Berg", CtiServerUserName = "ole@berg.test" });
            var found = new Host.ContactList();
            // Only Ole carries a CtiServerUserName; Max has an e-mail but no user name and must
            // not be returned.
            cache.DoDetailSearch(new Host.FindOptions { UserName = "ole@berg.test" }, found);
            Assert.Equal("Ole Berg", ((IECOMContact4)found.Items.Single()).DisplayName);
        }

        [Fact]
        public void TheHostLoggerCanBeDisposedTwice()
        {
            // The second Dispose must return without throwing.
            var logger = new ECtiClientLogger();
            logger.Dispose();
            logger.Dispose();
        }

        [Fact]
        public void CacheSavesAndLoadsContactsWithAdditionalData()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                var cache = new AddinContactsCache(file, null);
                var contact = new COMContact { DisplayName = "Max Muster" };
                contact.SetFieldValue("Nickname", "Maxi");
                // ReplaceAll swaps in the contacts together with a dictionary of extra data, which
                // is saved with them and read back by GetAdditionalData.
                cache.ReplaceAll(new[] { contact }, new System.Collections.Generic.Dictionary<string, object> { { "syncToken", "abc" } });
                cache.Close();

                var loaded = new AddinContactsCache(file, null);
                Assert.True(loaded.Load());
                Assert.Equal("Max Muster", loaded[0].DisplayName);
                Assert.Equal("Maxi", loaded[0].GetFieldValue("Nickname"));
                Assert.Equal("abc", loaded.GetAdditionalData<string>("syncToken"));
                loaded.Close();

                // Rewriting the version element from 1.2 to 1.1 makes Load refuse the file and
                // leave the cache empty.
                File.WriteAllText(file, File.ReadAllText(file).Replace(">1.2<", ">1.1<"));
                var old = new AddinContactsCache(file, null);
                Assert.False(old.Load());
                Assert.Empty(old);
                old.Close();
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

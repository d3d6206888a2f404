/*
 * Checks XMLStorage against real files: each test gets its own empty temporary folder as APPDATA,
 * made in the constructor and removed with its contents in Dispose. The tests cover the three
 * friend lists, clearing and deleting in list 0, recovery after a failed read, the account file,
 * the sharing-friend list and the common flags. Parallel runs are switched off because APPDATA is
 * one process-wide variable that every test rewrites. MakeFriend gives every friend field a
 * distinct value, and Fields lists them in one fixed order for comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using Friend = XMLStorage.XMLStorage.FriendUnit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XMLStorageTests
{
    public class XMLStorageTests : IDisposable
    {
        /// <summary>
        /// Folder that APPDATA points to during the test, ending in a directory separator.
        /// </summary>
        private string sAppData;
        /// <summary>
        /// APPDATA before the test, restored in Dispose; if it was unset this is null, and setting
        /// null removes the variable again.
        /// </summary>
        private string sOldAppData;

        public XMLStorageTests()
        {
            // The paths are APPDATA + "\folder\file": with a trailing separator the files land inside this folder.
            sAppData = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            // A fresh Guid name keeps each test's files apart from every other test's.
            Directory.CreateDirectory(sAppData);
            sOldAppData = Environment.GetEnvironmentVariable("APPDATA");
            Environment.SetEnvironmentVariable("APPDATA", sAppData);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("APPDATA", sOldAppData);
            // The recursive delete also removes whatever files the storage wrote; the test that
            // deletes the folder recreates it so this call still finds it.
            Directory.Delete(sAppData, true);
        }

        #region Helpers
        /// <summary>
        /// Each Flickr field carries the Flickr uid behind a two-letter prefix and each Facebook
        /// field the Facebook uid, so MakeFriend("B", "f2", "b2") has sFlickrName "fnf2" and
        /// sFacebookName "bnb2". An empty uid still gives non-empty fields such as "fs".
        /// </summary>
        private static Friend MakeFriend(string sDisplayName, string sFlickrUid, string sFacebookUid)
        {
            Friend xUnit = new Friend();
            xUnit.sDisplayName = sDisplayName;
            xUnit.sFlickrUid = sFlickrUid;
            xUnit.sFlickrSpaceID = "fs" + sFlickrUid;
            xUnit.sFlickrName = "fn" + sFlickrUid;
            xUnit.sFlickrNickName = "fk" + sFlickrUid;
            xUnit.sFlickrIcon = "fi" + sFlickrUid;
            xUnit.sFlickrHomepage = "fh" + sFlickrUid;
            xUnit.sFlickrIsNew = "True";
            xUnit.sFacebookUid = sFacebookUid;
            xUnit.sFacebookSpaceID = "bs" + sFacebookUid;
            xUnit.sFacebookName = "bn" + sFacebookUid;
            xUnit.sFacebookNickName = "bk" + sFacebookUid;
            xUnit.sFacebookIcon = "bi" + sFacebookUid;
            xUnit.sFacebookHomepage = "bh" + sFacebookUid;
            xUnit.sFacebookIsNew = "False";
            return xUnit;
        }

        /// <summary>
        /// Index 0 is the display name, 1 to 7 the Flickr fields and 8 to 14 the Facebook fields,
        /// matching the slices [1..8] and [8..] used below.
        /// </summary>
        private static string[] Fields(Friend xUnit)
        {
            return new string[] { xUnit.sDisplayName,
                xUnit.sFlickrUid, xUnit.sFlickrSpaceID, xUnit.sFlickrName, xUnit.sFlickrNickName, xUnit.sFlickrIcon, xUnit.sFlickrHomepage, xUnit.sFlickrIsNew,
                xUnit.sFacebookUid, xUnit.sFacebookSpaceID, xUnit.sFacebookName, xUnit.sFacebookNickName, xUnit.sFacebookIcon, xUnit.sFacebookHomepage, xUnit.sFacebookIsNew };
        }
        #endregion

        #region Friend lists
        /// <summary>
        /// Runs once for each of the lists 0, 1 and 2.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void RecordFriendThenReadFriendGivesEveryField(int type)
        {
            XMLStorage.XMLStorage xStorage = new XMLStorage.XMLStorage();
            Friend xBoth = MakeFriend("Both", "f1", "b1");
            // Empty Flickr uid, while MakeFriend still fills the other Flickr fields.
            Friend xNoFlickr = MakeFriend("NoFlickr", "", "b2");

            xStorage.RecordFriend(new List<Friend> { xBoth, xNoFlickr }, type);
            List<Friend> vRead = xStorage.ReadFriend(type);

            Assert.Equal(2, vRead.Count);
            Assert.Equal(Fields(xBoth), Fields(vRead[0]));
            // Although MakeFriend gave this friend Flickr fields "fs", "fn" and so on, they must
            // come back empty along with the uid.
            Assert.Equal(new string[] { "NoFlickr", "", "", "", "", "", "", "" }, Fields(vRead[1])[0..8]);
            // The Facebook half must come back unchanged.
            Assert.Equal(Fields(xNoFlickr)[8..], Fields(vRead[1])[8..]);
        }

        [Fact]
        public void ClearFriendsFromSelectedKeepsOnlyTheOtherNetwork()
        {
            XMLStorage.XMLStorage xStorage = new XMLStorage.XMLStorage();
            // A has only Flickr, B and D have both networks, and the third has only Facebook and
            // no display name.
            List<Friend> vFriends = new List<Friend> { MakeFriend("A", "f1", ""), MakeFriend("B", "f2", "b2"), MakeFriend("", "", "b3"), MakeFriend("D", "f4", "b4") };

            xStorage.RecordFriend(vFriends, 0);
            // Clearing with 1 drops A, the only friend without a Facebook uid, and blanks the
            // Flickr fields of the rest.
            xStorage.ClearFriendsFromSelected(1);
            List<Friend> vRead = xStorage.ReadFriend(0);
            Assert.Equal(new string[] { "b2", "b3", "b4" }, vRead.ConvertAll(x => x.sFacebookUid));
            // B and the third unit are expected to show their Facebook names, while D keeps its
            // own display name.
            Assert.Equal(new string[] { "bnb2", "bnb3", "D" }, vRead.ConvertAll(x => x.sDisplayName));
            Assert.All(vRead, x => Assert.Equal(new string[] { "", "", "", "", "", "", "" }, Fields(x)[1..8]));

            // The list is written again in full, so the second case starts from all four friends;
            // it drops the third unit and blanks every Facebook field.
            xStorage.RecordFriend(vFriends, 0);
            xStorage.ClearFriendsFromSelected(2);
            vRead = xStorage.ReadFriend(0);
            Assert.Equal(new string[] { "f1", "f2", "f4" }, vRead.ConvertAll(x => x.sFlickrUid));
            Assert.All(vRead, x => Assert.Equal(new string[] { "", "", "", "", "", "", "" }, Fields(x)[8..]));

            // With 0 the list ends up empty.
            xStorage.ClearFriendsFromSelected(0);
            Assert.Empty(xStorage.ReadFriend(0));
        }

        [Fact]
        public void DeleteFriendFromSelectedByEitherUid()
        {
            XMLStorage.XMLStorage xStorage = new XMLStorage.XMLStorage();
            xStorage.RecordFriend(new List<Friend> { MakeFriend("A", "f1", ""), MakeFriend("B", "", "b2"), MakeFriend("C", "f3", "b3") }, 0);

            // A Facebook uid alone finds B, and a Flickr uid finds C, which has both.
            xStorage.DeleteFriendFromSelected("b2");
            Assert.Equal(new string[] { "A", "C" }, xStorage.ReadFriend(0).ConvertAll(x => x.sDisplayName));

            xStorage.DeleteFriendFromSelected("f3");
            Assert.Equal(new string[] { "A" }, xStorage.ReadFriend(0).ConvertAll(x => x.sDisplayName));
        }

        [Fact]
        public void ClearFlickrAndFacebookFriendsEmptyOnlyTheirOwnList()
        {
            XMLStorage.XMLStorage xStorage = new XMLStorage.XMLStorage();
            // One friend goes into each of the lists 0, 1 and 2, so the asserts can see which list
            // each clear empties.
            for (int type = 0; type < 3; type++)
            {
                xStorage.RecordFriend(new List<Friend> { MakeFriend("A", "f1", "b1") }, type);
            }

            xStorage.ClearFriendsFromFlickrFriends();
            Assert.Empty(xStorage.ReadFriend(1));
            Assert.Single(xStorage.ReadFriend(2));

            xStorage.ClearFriendsFromFacebookFriends();
            Assert.Empty(xStorage.ReadFriend(2));
            Assert.Single(xStorage.ReadFriend(0));
        }

        [Fact]
        public void ReadFriendFreesTheMutexWhenTheFolderIsGone()
        {
            XMLStorage.XMLStorage xStorage = new XMLStorage.XMLStorage();
            // Removing the folder makes the first read fail.
            Directory.Delete(sAppData, true);

            Assert.Throws<DirectoryNotFoundException>(() => xStorage.ReadFriend(0));
            Directory.CreateDirectory(sAppData);
            // A mutex is re-entrant for the thread that owns it, so the second read runs on
            // another thread. If the failed read had kept the mutex, this read would block and
            // Wait would return false after ten seconds.
            Assert.True(Task.Run(() => xStorage.ReadFriend(0)).Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void SelectedExistOnlyAfterARecord()
        {
            XMLStorage.XMLStorage xStorage = new XMLStorage.XMLStorage();
            // The folder is new and empty here.
            Assert.False(xStorage.SelectedExist());

            xStorage.RecordFriend(new List<Friend> { MakeFriend("A", "f1", "") }, 0);
            Assert.True(xStorage.SelectedExist());
        }
        #endregion

        #region My account
        [Fact]
        public void SaveMyAccountThenReadOnANewStorageWithoutPlainEmail()
        {
            XMLStorage.XMLStorage.MyAccount xAccount = new XMLStorage.XMLStorage.MyAccount();
            xAccount.sFlickrID = "fid";
            xAccount.sFlickrPassword = "fpw";
            xAccount.sFlickrIcon = "fic";
            xAccount.sFacebookID = "bid";
            xAccount.sFacebookPassword = "bpw";
            xAccount.sFacebookIcon = "bic";
            xAccount.sEmailType = "POP3";
            xAccount.sEmail = "me@example.com";
            xAccount.sEmailPassword = "s3cr3t-pass";

            XMLStorage.XMLStorage xStorage = new XMLStorage.XMLStorage();
            // Nothing exists before the first save, since the folder is new.
            Assert.False(xStorage.MyAccountExist());
            xStorage.SaveMyAccount(xAccount);
            Assert.True(xStorage.MyAccountExist());

            // A second instance does the read, so the values come from what was saved.
            XMLStorage.XMLStorage.MyAccount xRead = new XMLStorage.XMLStorage().ReadMyAccount();
            Assert.Equal(new string[] { "fid", "fpw", "fic", "bid", "bpw", "bic", "POP3", "me@example.com", "s3cr3t-pass" },
                new string[] { xRead.sFlickrID, xRead.sFlickrPassword, xRead.sFlickrIcon, xRead.sFacebookID, xRead.sFacebookPassword, xRead.sFacebookIcon, xRead.sEmailType, xRead.sEmail, xRead.sEmailPassword });

            // The account file is found by its name suffix inside the APPDATA folder.
            string sFile = File.ReadAllText(Directory.GetFiles(sAppData, "*MyAccount.xml")[0]);
            // The email and its password must read back unchanged above, yet not appear as plain
            // text in the file.
            Assert.DoesNotContain("me@example.com", sFile);
            Assert.DoesNotContain("s3cr3t-pass", sFile);
        }

        [Fact]
        public void AccountWithoutEmailIsSavedWhole()
        {
            XMLStorage.XMLStorage.MyAccount xAccount = new XMLStorage.XMLStorage.MyAccount();
            xAccount.sFlickrID = "fid";

            new XMLStorage.XMLStorage().SaveMyAccount(xAccount);
            XMLStorage.XMLStorage.MyAccount xRead = new XMLStorage.XMLStorage().ReadMyAccount();

            // Fields never set read back as empty strings.
            Assert.Equal(new string[] { "fid", "", "" }, new string[] { xRead.sFlickrID, xRead.sEmail, xRead.sEmailPassword });
        }
        #endregion

        #region Photo sharing and common information
        [Fact]
        public void RemoveFromSharingFriendsKeepsTheOthersInOrder()
        {
            XMLStorage.XMLStorage xStorage = new XMLStorage.XMLStorage();
            List<XMLStorage.XMLStorage.SharingFriendUnit> vList = new List<XMLStorage.XMLStorage.SharingFriendUnit>();
            foreach (string sName in new string[] { "one", "two", "three" })
            {
                XMLStorage.XMLStorage.SharingFriendUnit xUnit = new XMLStorage.XMLStorage.SharingFriendUnit();
                xUnit.sName = sName;
                xUnit.sIcon = sName + ".png";
                xUnit.sEmail1 = sName + "@a";
                xUnit.sEmail2 = sName + "@b";
                xUnit.sEmail3 = sName + "@c";
                xUnit.sUid = "u" + sName;
                vList.Add(xUnit);
            }

            xStorage.SaveSharingFrineds(vList);
            // The index is zero-based, so "two" is removed.
            xStorage.RemoveFromSharingFriends(1);
            List<XMLStorage.XMLStorage.SharingFriendUnit> vRead = xStorage.ReadSharingFrineds();

            Assert.Equal(new string[] { "one", "three" }, vRead.ConvertAll(x => x.sName));
            // The third entry must keep all its fields after moving to index 1.
            Assert.Equal(new string[] { "three.png", "three@a", "three@b", "three@c", "uthree" },
                new string[] { vRead[1].sIcon, vRead[1].sEmail1, vRead[1].sEmail2, vRead[1].sEmail3, vRead[1].sUid });
        }

        [Fact]
        public void SaveCommonInfoThenReadGivesTheFlags()
        {
            XMLStorage.XMLStorage xStorage = new XMLStorage.XMLStorage();
            XMLStorage.XMLStorage.SNSCommonUnit xCommon = new XMLStorage.XMLStorage.SNSCommonUnit();
            // The flags are strings and must come back exactly as given.
            xCommon.sNeverShowWizard = "True";
            xCommon.sSNSGadgetFirstLaunch = "False";
            xCommon.sPhotoSharingFirstLaunch = "True";

            xStorage.SaveCommonInfo(xCommon);
            XMLStorage.XMLStorage.SNSCommonUnit xRead = xStorage.ReadCommonInfo();

            Assert.Equal(new string[] { "True", "False", "True" }, new string[] { xRead.sNeverShowWizard, xRead.sSNSGadgetFirstLaunch, xRead.sPhotoSharingFirstLaunch });
        }
        #endregion
    }
}

/*
 * Persists social-network data as small XML files under the per-user application-data folder:
 * friend lists (selected, Flickr, Facebook), the user's own account, friends chosen for photo
 * sharing, and a few common flags. Each kind has a save method that rebuilds its whole file with
 * an XmlTextWriter and a read method that streams it back with an XmlTextReader into freshly
 * created objects whose fields default to empty strings. The clear and delete helpers are
 * read-modify-write: they load a list, edit it in memory and write it back in full. Only the
 * friend-list read and record take a cross-process named mutex, created in the constructor. The
 * save methods drop any exception, so a failed write gives the caller no signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Threading;

namespace XMLStorage
{
    public class XMLStorage
    {
        /// <summary>
        /// One merged friend entry holding optional Flickr and Facebook identities; an empty Uid
        /// for a service means the friend has no identity there, which RecordFriend writes as an
        /// attribute-less element and the clear helpers use to decide whether to drop the entry.
        /// </summary>
        public class FriendUnit
        {
            public string sDisplayName = "";

            public string sFlickrProtocol = "";
            public string sFlickrUid = "";
            public string sFlickrSpaceID = "";
            public string sFlickrName = "";
            public string sFlickrNickName = "";
            public string sFlickrIcon = "";
            public string sFlickrHomepage = "";
            public string sFlickrIsNew = "";

            public string sFacebookProtocol = "";
            public string sFacebookUid = "";
            public string sFacebookSpaceID = "";
            public string sFacebookName = "";
            public string sFacebookNickName = "";
            public string sFacebookIcon = "";
            public string sFacebookHomepage = "";
            public string sFacebookIsNew = "";
        }

        /// <summary>
        /// The user's own credentials; on disk only sEmail and sEmailPassword pass through the RSA
        /// cryptor, while the other fields are written as given.
        /// </summary>
        public class MyAccount
        {
            public string sFlickrID = "";
            public string sFlickrPassword = "";
            public string sFlickrIcon = "";
            public string sFacebookID = "";
            public string sFacebookPassword = "";
            public string sFacebookIcon = "";
            public string sEmailType = "";
            public string sEmail = "";
            public string sEmailPassword = "";
        }

        /// <summary>
        /// Written as one SharingFrined element whose six attributes map one-to-one to these
        /// fields.
        /// </summary>
        public class SharingFriendUnit
        {
            public string sName = "";
            public string sIcon = "";
            public string sEmail1 = "";
            public string sEmail2 = "";
            public string sEmail3 = "";
            public string sUid = "";
        }

        /// <summary>
        /// Three flags stored as attributes of the single Information root element; the values are
        /// plain strings, read back as written, or null when an attribute is absent.
        /// </summary>
        public class SNSCommonUnit
        {
            public string sNeverShowWizard = "";
            public string sSNSGadgetFirstLaunch = "";
            public string sPhotoSharingFirstLaunch = "";
        }

        /// <summary>
        /// Named mutex shared by every instance and, through the Global prefix, by processes
        /// running under the same user name across sessions; it guards only the friend-list files
        /// in RecordFriend and ReadFriend. Each new XMLStorage replaces this static handle with
        /// another one opened on the same name.
        /// </summary>
        private static Mutex mAccessFriendsMutex;

        /// <summary>
        /// Used only by SaveMyAccount and ReadMyAccount, for the address and password on the Email
        /// element.
        /// </summary>
        private Cryptor.RSACryptor xRSACryptor;

        /// <summary>
        /// Every path is the APPDATA variable plus a TouchGadget subfolder; the methods shown never
        /// create that folder, so a write fails, silently, when it is missing. Methods strip any
        /// file:\ text from a path and store the result back in the field.
        /// </summary>
        private string sFriendsPoolFilePath = Environment.GetEnvironmentVariable("APPDATA") + "\\TouchGadget\\FriendsPool.xml";
        string sFlickrFriendsFilePath = Environment.GetEnvironmentVariable("APPDATA") + "\\TouchGadget\\FlickrFriends.xml";
        string sFacebookFriendsFilePath = Environment.GetEnvironmentVariable("APPDATA") + "\\TouchGadget\\FacebookFriends.xml";
        string sSelectedFriendsFilePath = Environment.GetEnvironmentVariable("APPDATA") + "\\TouchGadget\\SelectedFriends.xml";
        string sSharedFriendsFilePath = Environment.GetEnvironmentVariable("APPDATA") + "\\TouchGadget\\SharedFriends.xml";
        string sMyAccountFilePath = Environment.GetEnvironmentVariable("APPDATA") + "\\TouchGadget\\MyAccount.xml";
        string sSharingFriendFilePath = Environment.GetEnvironmentVariable("APPDATA") + "\\TouchGadget\\SharingFrineds.xml";
        string sSNSCommonFilePath = Environment.GetEnvironmentVariable("APPDATA") + "\\TouchGadget\\SNSCommon.xml";

        public XMLStorage()
        {
            String currentProcessImagePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            FileInfo currentFileInfo = new FileInfo(currentProcessImagePath);
            String currentFileName = currentFileInfo.Name;
            bool createdNew = false;

            xRSACryptor = new Cryptor.RSACryptor(true);
            // Created unowned, so no thread holds it until WaitOne; createdNew only reports
            // whether this call made the kernel object. Because the name includes the user name,
            // different users get different locks.
            XMLStorage.mAccessFriendsMutex = new System.Threading.Mutex(false, @"Global\" + Environment.UserName + @" AccessFriendsRecord", out createdNew);
        }

        #region RecordFriend
        /// <summary>
        /// Overwrites one friend file with the whole list: type 0 is the selected list, 1 Flickr,
        /// and any other value Facebook. The file holds a SNS_Friend_List root with one SNS_Friend
        /// per entry containing DISPLAYNAME, Flickr and Facebook children; an empty list writes
        /// just the root, which is how the clear helpers empty a file.
        /// </summary>
        public void RecordFriend(List<FriendUnit> list, int type)
        {
            // Blocks until no other thread or process holds the friend lock; the release sits
            // after the catch, so it still runs when the write throws.
            XMLStorage.mAccessFriendsMutex.WaitOne();

            XmlTextWriter textWriter = null;
            try
            {
                FileStream recordStream;
                if (type == 0)
                {
                    // Remove any file:\ text from the path and keep the cleaned value in the
                    // field, so later calls reuse it.
                    sSelectedFriendsFilePath = sSelectedFriendsFilePath.Replace(@"file:\", "");
                    // FileMode.Create truncates an existing file or creates a new one.
                    recordStream = new FileStream(sSelectedFriendsFilePath, FileMode.Create);
                }
                else if (type == 1)
                {
                    sFlickrFriendsFilePath = sFlickrFriendsFilePath.Replace(@"file:\", "");
                    File.Delete(sFlickrFriendsFilePath);
                    recordStream = new FileStream(sFlickrFriendsFilePath, FileMode.Create);
                }
                else
                {
                    sFacebookFriendsFilePath = sFacebookFriendsFilePath.Replace(@"file:\", "");
                    File.Delete(sFacebookFriendsFilePath);
                    recordStream = new FileStream(sFacebookFriendsFilePath, FileMode.Create);
                }


                // A null encoding makes XmlTextWriter write UTF-8 and leave the encoding out of
                // the XML declaration.
                textWriter = new XmlTextWriter(recordStream, null);

                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartDocument();
                textWriter.WriteComment("SNS Friend Information List");
                textWriter.WriteStartElement("SNS_Friend_List");

                FriendUnit xUnit;
                for (int count = 0; count < list.Count; count++)
                {
                    textWriter.WriteStartElement("SNS_Friend");

                    xUnit = list.ElementAt(count);

                    textWriter.WriteStartElement("DISPLAYNAME ");
                    textWriter.WriteAttributeString("displayname", xUnit.sDisplayName);

                    textWriter.WriteEndElement();

                    // An entry with no Flickr Uid still gets an empty Flickr element; ReadData
                    // sees no attributes and leaves the Flickr fields at their empty defaults, so
                    // a Facebook-only friend reads back with sFlickrUid equal to an empty string,
                    // which the clear helpers rely on.
                    if (xUnit.sFlickrUid == "")
                    {
                        textWriter.WriteStartElement("Flickr");

                        textWriter.WriteEndElement();
                    }
                    else
                    {
                        textWriter.WriteStartElement("Flickr");
                        textWriter.WriteAttributeString("ID", xUnit.sFlickrUid);
                        textWriter.WriteAttributeString("SpaceID", xUnit.sFlickrSpaceID);
                        textWriter.WriteAttributeString("Name", xUnit.sFlickrName);
                        textWriter.WriteAttributeString("Nickname", xUnit.sFlickrNickName);
                        textWriter.WriteAttributeString("Icon", xUnit.sFlickrIcon);
                        textWriter.WriteAttributeString("Homepage", xUnit.sFlickrHomepage);
                        textWriter.WriteAttributeString("IsNew", xUnit.sFlickrIsNew);

                        textWriter.WriteEndElement();
                    }

                    // Same rule for Facebook: no Uid means an element without attributes.
                    if (xUnit.sFacebookUid == "")
                    {
                        textWriter.WriteStartElement("Facebook");

                        textWriter.WriteEndElement();
                    }
                    else
                    {
                        textWriter.WriteStartElement("Facebook");
                        textWriter.WriteAttributeString("ID", xUnit.sFacebookUid);
                        textWriter.WriteAttributeString("SpaceID", xUnit.sFacebookSpaceID);
                        textWriter.WriteAttributeString("Name", xUnit.sFacebookName);
                        textWriter.WriteAttributeString("Nickname", xUnit.sFacebookNickName);
                        textWriter.WriteAttributeString("Icon", xUnit.sFacebookIcon);
                        textWriter.WriteAttributeString("Homepage", xUnit.sFacebookHomepage);
                        textWriter.WriteAttributeString("IsNew", xUnit.sFacebookIsNew);

                        textWriter.WriteEndElement();
                    }

                    // Closes SNS_Friend; ReadData stops reading an entry at this end tag.
                    textWriter.WriteEndElement();
                }


                // WriteEndDocument closes the still-open root element before the writer is flushed
                // and the stream closed.
                textWriter.WriteEndDocument();
                textWriter.Flush();

                textWriter.Close();
                recordStream.Close();
            }
            catch (Exception ex)
            {

            }

            XMLStorage.mAccessFriendsMutex.ReleaseMutex();
        }

        /// <summary>
        /// Fills one FriendUnit from the children of the SNS_Friend element the reader is on,
        /// advancing up to that element's end tag so the caller's loop resumes after it. An
        /// attribute missing from a present element comes back as null from GetAttribute and
        /// overwrites the empty default, while an element with no attributes leaves the defaults
        /// untouched.
        /// </summary>
        private void ReadData(ref XmlTextReader textReader, FriendUnit unit)
        {
            textReader.MoveToContent();

            while (textReader.Read())
            {
                if (textReader.NodeType == XmlNodeType.Element)
                {
                    if (textReader.Name.Equals("DISPLAYNAME"))
                    {
                        if (textReader.HasAttributes)
                        {
                            unit.sDisplayName = textReader.GetAttribute("displayname");
                        }
                    }
                    else if (textReader.Name.Equals("Flickr"))
                    {
                        if (textReader.HasAttributes)
                        {
                            unit.sFlickrProtocol = textReader.GetAttribute("ProtocolID");
                            unit.sFlickrUid = textReader.GetAttribute("ID");
                            unit.sFlickrSpaceID = textReader.GetAttribute("SpaceID");
                            unit.sFlickrName = textReader.GetAttribute("Name");
                            unit.sFlickrNickName = textReader.GetAttribute("Nickname");
                            unit.sFlickrIcon = textReader.GetAttribute("Icon");
                            unit.sFlickrHomepage = textReader.GetAttribute("Homepage");
                            unit.sFlickrIsNew = textReader.GetAttribute("IsNew");
                        }
                    }
                    else if (textReader.Name.Equals("Facebook"))
                    {
                        if (textReader.HasAttributes)
                        {
                            unit.sFacebookProtocol = textReader.GetAttribute("ProtocolID");
                            unit.sFacebookUid = textReader.GetAttribute("ID");
                            unit.sFacebookSpaceID = textReader.GetAttribute("SpaceID");
                            unit.sFacebookName = textReader.GetAttribute("Name");
                            unit.sFacebookNickName = textReader.GetAttribute("Nickname");
                            unit.sFacebookIcon = textReader.GetAttribute("Icon");
                            unit.sFacebookHomepage = textReader.GetAttribute("Homepage");
                            unit.sFacebookIsNew = textReader.GetAttribute("IsNew");
                        }
                    }
                }

                // Checked after the element test in the same pass; reaching the SNS_Friend end tag
                // returns control to ReadFriend with the reader on that node.
                if (textReader.NodeType == XmlNodeType.EndElement)
                {
                    if (textReader.Name.Equals("SNS_Friend"))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Loads one friend file (0 selected, 1 Flickr, 2 Facebook) into a new list while holding
        /// the shared mutex. The list is returned even when reading fails, holding whatever entries
        /// were parsed before the error, so a missing or malformed file yields a shorter or empty
        /// list rather than an exception.
        /// </summary>
        public List<FriendUnit> ReadFriend(int type)
        {
            XMLStorage.mAccessFriendsMutex.WaitOne();
            List<FriendUnit> vReadUnit = new List<FriendUnit>();

            XmlTextReader textReader = null;
            try
            {
                // Creates an empty selected-friends file when none exists, whatever the type, and
                // closes it at once without writing.
                sSelectedFriendsFilePath = sSelectedFriendsFilePath.Replace(@"file:\", "");
                FileStream fileStream = new FileStream(sSelectedFriendsFilePath, FileMode.OpenOrCreate);
                fileStream.Close();

                switch (type)
                {
                    case 0:
                        sSelectedFriendsFilePath = sSelectedFriendsFilePath.Replace(@"file:\", "");
                        textReader = new XmlTextReader(sSelectedFriendsFilePath);
                        break;
                    case 1:
                        sFlickrFriendsFilePath = sFlickrFriendsFilePath.Replace(@"file:\", "");
                        textReader = new XmlTextReader(sFlickrFriendsFilePath);
                	    break;
                    case 2:
                        sFacebookFriendsFilePath = sFacebookFriendsFilePath.Replace(@"file:\", "");
                        textReader = new XmlTextReader(sFacebookFriendsFilePath);
                	    break;
                }

                FriendUnit friendUnit;

                // With no resolver, DTDs and external entities referenced by the file are not
                // fetched.
                textReader.XmlResolver = null;
                textReader.MoveToContent();

                // A do-while examines the node MoveToContent landed on before reading further;
                // each SNS_Friend element hands the reader to ReadData, which consumes it through
                // its end tag.
                do
                {
                    XmlNodeType xmlNodeType = textReader.NodeType;

                    if ((xmlNodeType == XmlNodeType.Element) && (textReader.Name.Equals("SNS_Friend")))
                    {
                        friendUnit = new FriendUnit();
                        ReadData(ref textReader, friendUnit);

                        vReadUnit.Add(friendUnit);
                    }
                }
                while (textReader.Read());

            }
            catch (Exception ex) when (textReader != null)
            {
            }
            finally
            {
                // The finally closes the reader and releases the mutex on every exit path,
                // including exceptions the filtered catch lets through.
                if (textReader != null)
                {
                    textReader.Close();
                }

                XMLStorage.mAccessFriendsMutex.ReleaseMutex();
            }

            return vReadUnit;
        }
        #endregion

        #region SaveMyAccount
        /// <summary>
        /// Overwrites MyAccount.xml with a MyAccount root holding Flickr, Facebook and Email
        /// elements. The friend mutex is not taken here, and any failure, such as a missing folder,
        /// is swallowed.
        /// </summary>
        public void SaveMyAccount(MyAccount newAccount)
        {
            XmlTextWriter textWriter = null;
            try
            {
                sMyAccountFilePath = sMyAccountFilePath.Replace(@"file:\", "");
                FileStream recordStream = new FileStream(sMyAccountFilePath, FileMode.Create);

                textWriter = new XmlTextWriter(recordStream, null); 
                
                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartDocument();
                textWriter.WriteComment("My SNS Account Information");
                textWriter.WriteStartElement("MyAccount");

                textWriter.WriteStartElement("Flickr");
                textWriter.WriteAttributeString("ID", newAccount.sFlickrID);
                textWriter.WriteAttributeString("Password", newAccount.sFlickrPassword);
                textWriter.WriteAttributeString("Icon", newAccount.sFlickrIcon);
                textWriter.WriteEndElement();

                textWriter.WriteStartElement("Facebook");
                textWriter.WriteAttributeString("ID", newAccount.sFacebookID);
                textWriter.WriteAttributeString("Password", newAccount.sFacebookPassword);
                textWriter.WriteAttributeString("Icon", newAccount.sFacebookIcon);
                textWriter.WriteEndElement();

                textWriter.WriteStartElement("Email");
                textWriter.WriteAttributeString("Type", newAccount.sEmailType);
                // Only these two values are encrypted, and ReadMyAccount decrypts exactly the same
                // two attributes, so encrypting another field needs matching changes in both
                // methods.
                textWriter.WriteAttributeString("Email", xRSACryptor.EncryptString(newAccount.sEmail));
                textWriter.WriteAttributeString("Password", xRSACryptor.EncryptString(newAccount.sEmailPassword));
                textWriter.WriteEndElement();

                textWriter.WriteEndElement();
                textWriter.WriteEndDocument();
                textWriter.Flush();

                textWriter.Close();
                recordStream.Close();
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region ReadMyAccount
        /// <summary>
        /// Streams MyAccount.xml and fills a new MyAccount from the Flickr, Facebook and Email
        /// elements wherever they occur; when the file is missing or unreadable, fields parsed
        /// before the error are kept and the rest stay empty.
        /// </summary>
        public MyAccount ReadMyAccount()
        {
            MyAccount readMyAccout = new MyAccount();

            XmlTextReader textReader = null;
            try
            {
                sMyAccountFilePath = sMyAccountFilePath.Replace(@"file:\", "");

                textReader = new XmlTextReader(sMyAccountFilePath);
                textReader.XmlResolver = null;

                textReader.MoveToContent();

                while (textReader.Read())
                {
                    if (textReader.NodeType == XmlNodeType.Element)
                    {
                        if (textReader.Name.Equals("Flickr"))
                        {
                            if (textReader.HasAttributes)
                            {
                                readMyAccout.sFlickrID = textReader.GetAttribute("ID");
                                readMyAccout.sFlickrPassword = textReader.GetAttribute("Password");
                                readMyAccout.sFlickrIcon = textReader.GetAttribute("Icon");
                            }
                        }
                        else if (textReader.Name.Equals("Facebook"))
                        {
                            if (textReader.HasAttributes)
                            {
                                readMyAccout.sFacebookID = textReader.GetAttribute("ID");
                                readMyAccout.sFacebookPassword = textReader.GetAttribute("Password");
                                readMyAccout.sFacebookIcon = textReader.GetAttribute("Icon");
                            }
                        }
                        else if (textReader.Name.Equals("Email"))
                        {
                            if (textReader.HasAttributes)
                            {
                                readMyAccout.sEmailType = textReader.GetAttribute("Type");
                                // If decryption throws, control goes to the catch below, leaving
                                // sEmailType set but sEmail and sEmailPassword as they were.
                                readMyAccout.sEmail = xRSACryptor.DecryptString(textReader.GetAttribute("Email"));
                                readMyAccout.sEmailPassword = xRSACryptor.DecryptString(textReader.GetAttribute("Password"));
                            }
                        }
                    }

                    if (textReader.NodeType == XmlNodeType.EndElement)
                    {
                        if (textReader.Name.Equals("My_Account"))
                        {
                            break;
                        }
                    }
                }

                textReader.Close();
            }
            catch (Exception ex)
            {
                if (textReader != null)
                {
                    textReader.Close();
                }
            }

            return readMyAccout;
        }
        #endregion

        #region ClearFriends
        /// <summary>
        /// Empties FlickrFriends.xml by recording an empty list. The preceding read takes and
        /// releases the mutex on its own and its entries are discarded; it still creates the
        /// selected file when absent.
        /// </summary>
        public void ClearFriendsFromFlickrFriends()
        {
            List<FriendUnit> tempList = ReadFriend(1);

            tempList.Clear();

            RecordFriend(tempList, 1);
        }

        /// <summary>
        /// Same as the Flickr variant, applied to FacebookFriends.xml.
        /// </summary>
        public void ClearFriendsFromFacebookFriends()
        {
            List<FriendUnit> tempList = ReadFriend(2);

            tempList.Clear();

            RecordFriend(tempList, 2);
        }

        /// <summary>
        /// Removes one service from the selected-friends list and writes it back: type 0 drops
        /// every entry, 1 drops Flickr, 2 drops Facebook. An entry left with no identity is
        /// deleted; one that still has the other service keeps it with the cleared service's fields
        /// emptied. Any other type writes the list back unchanged.
        /// </summary>
        public void ClearFriendsFromSelected(int type)
        {
            List<FriendUnit> tempList = ReadFriend(0);

            switch (type)
            {
                case 0:     // All (clear)
                    {
                        // The index never advances; RemoveAt(0) shifts the list down until Count
                        // reaches 0.
                        for (int count = 0; count < tempList.Count; )
                        {
                            tempList.RemoveAt(count);
                        }
                    }
                    break;

                case 1:     // Flickr (clear)
                    {
                        // count moves only when an entry is kept, because RemoveAt shifts the next
                        // entry into the same index.
                        for (int count = 0; count < tempList.Count; )
                        {
                            // An entry without a Facebook Uid would have nothing left once Flickr
                            // is gone, so it is removed.
                            if (tempList[count].sFacebookUid == "")
                            {
                                tempList.RemoveAt(count);
                            }
                            else
                            {
                                // Kept entries take the Facebook name as display name: the entry
                                // at index 0 always does, later ones only when their display name
                                // is null or empty. For example, with [A (Flickr only), B (both
                                // services)], A is removed, B moves to index 0 and its display
                                // name becomes its sFacebookName.
                                if (count == 0)
                                {
                                    tempList[count].sDisplayName = tempList[count].sFacebookName;
                                }
                                else
                                {
                                    if (String.IsNullOrEmpty(tempList[count].sDisplayName))
                                    {
                                        tempList[count].sDisplayName = tempList[count].sFacebookName;
                                    }
                                }

                                // sFlickrProtocol is not cleared; RecordFriend never writes it,
                                // and an empty sFlickrUid makes the Flickr element attribute-less
                                // on the next write.
                                tempList[count].sFlickrUid = "";
                                tempList[count].sFlickrSpaceID = "";
                                tempList[count].sFlickrName = "";
                                tempList[count].sFlickrNickName = "";
                                tempList[count].sFlickrIcon = "";
                                tempList[count].sFlickrHomepage = "";
                                tempList[count].sFlickrIsNew = "";

                                ++count;
                            }
                        }
                    }
                    break;

                case 2:     // Facebook (clear)
                    {
                        for (int count = 0; count < tempList.Count; )
                        {
                            // Mirror of case 1 for Facebook, except that display names are left as
                            // they are.
                            if (tempList[count].sFlickrUid == "")
                            {
                                tempList.RemoveAt(count);
                            }
                            else 
                            {
                                tempList[count].sFacebookUid = "";
                                tempList[count].sFacebookSpaceID = "";
                                tempList[count].sFacebookName = "";
                                tempList[count].sFacebookNickName = "";
                                tempList[count].sFacebookIcon = "";
                                tempList[count].sFacebookHomepage = "";
                                tempList[count].sFacebookIsNew = "";

                                ++count;
                            }
                        }
                    }
                    break;
            }

            RecordFriend(tempList, 0);
        }

        /// <summary>
        /// Removes every selected entry whose Facebook or Flickr Uid equals uid, then rewrites the
        /// file. The comparison is exact and case-sensitive; an empty uid matches every entry
        /// missing either Uid, so, for example, a Flickr-only friend would be removed.
        /// </summary>
        public void DeleteFriendFromSelected(String uid)
        {
            List<FriendUnit> tempList = ReadFriend(0);

            for (int count = 0; count < tempList.Count; count++)
            {
                if ((tempList[count].sFacebookUid == uid) || (tempList[count].sFlickrUid == uid))
                {
                    tempList.RemoveAt(count);
                    // Step back so the entry shifted into this index is tested on the next
                    // iteration.
                    count--;
                }
            }

            RecordFriend(tempList, 0);
        }
        #endregion

        #region CheckFile
        /// <summary>
        /// Reports whether MyAccount.xml exists; a missing folder also gives false.
        /// </summary>
        public bool MyAccountExist()
        {
            return File.Exists(sMyAccountFilePath);
        }

        /// <summary>
        /// After any ReadFriend call this returns true when the folder exists, since that call
        /// creates the selected file if absent.
        /// </summary>
        public bool SelectedExist()
        {
            return File.Exists(sSelectedFriendsFilePath);
        }
        #endregion

        #region SNS_PhotoSharing
        /// <summary>
        /// Rewrites the sharing-friends file with one SharingFrined element per list entry, in list
        /// order, under a SNS_Sharing_Friend_List root; that order is what the index in
        /// RemoveFromSharingFriends refers to. No mutex guards this file.
        /// </summary>
        public void SaveSharingFrineds(List<SharingFriendUnit> lSharingList)
        {
            XmlTextWriter textWriter = null;
            try
            {
                sSharingFriendFilePath = sSharingFriendFilePath.Replace(@"file:\", "");
                FileStream recordStream = new FileStream(sSharingFriendFilePath, FileMode.Create);

                textWriter = new XmlTextWriter(recordStream, null);

                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartDocument();
                textWriter.WriteComment("SNS Sharing Frined Information List");
                textWriter.WriteStartElement("SNS_Sharing_Friend_List");

                for (int count = 0; count < lSharingList.Count; count++)
                {
                    textWriter.WriteStartElement("SharingFrined");

                    textWriter.WriteAttributeString("Name", lSharingList[count].sName);
                    textWriter.WriteAttributeString("Icon", lSharingList[count].sIcon);
                    textWriter.WriteAttributeString("Email1", lSharingList[count].sEmail1);
                    textWriter.WriteAttributeString("Email2", lSharingList[count].sEmail2);
                    textWriter.WriteAttributeString("Email3", lSharingList[count].sEmail3);
                    textWriter.WriteAttributeString("Uid", lSharingList[count].sUid);

                    textWriter.WriteEndElement();
                }

                textWriter.WriteEndElement();
                textWriter.WriteEndDocument();
                textWriter.Flush();

                textWriter.Close();
                recordStream.Close();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Collects each SharingFrined element that has attributes, in document order, until the
        /// list's end tag; entries parsed before any error are returned, and a missing file yields
        /// an empty list.
        /// </summary>
        public List<SharingFriendUnit> ReadSharingFrineds()
        {
            List<SharingFriendUnit> vSharingUnit = new List<SharingFriendUnit>();

            XmlTextReader textReader = null;
            try
            {
                sSharingFriendFilePath = sSharingFriendFilePath.Replace(@"file:\", "");

                textReader = new XmlTextReader(sSharingFriendFilePath);
                textReader.XmlResolver = null;

                textReader.MoveToContent();

                // A plain while loop skips the root node itself, which is fine because the entries
                // are its children.
                while (textReader.Read())
                {
                    if ((textReader.NodeType == XmlNodeType.Element) && (textReader.Name.Equals("SharingFrined")) && (textReader.HasAttributes))
                    {
                        SharingFriendUnit xUnit = new SharingFriendUnit();

                        xUnit.sName = textReader.GetAttribute("Name");
                        xUnit.sIcon = textReader.GetAttribute("Icon");
                        xUnit.sEmail1 = textReader.GetAttribute("Email1");
                        xUnit.sEmail2 = textReader.GetAttribute("Email2");
                        xUnit.sEmail3 = textReader.GetAttribute("Email3");
                        xUnit.sUid = textReader.GetAttribute("Uid");

                        vSharingUnit.Add(xUnit);
                    }

                    if ((textReader.NodeType == XmlNodeType.EndElement) && (textReader.Name.Equals("SNS_Sharing_Friend_List")))
                    {
                        break;
                    }
                }

                textReader.Close();
            }
            catch (Exception ex)
            {
                if (textReader != null)
                {
                    textReader.Close();
                }
            }

            return vSharingUnit;
        }

        /// <summary>
        /// Deletes the entry at index in saved order and rewrites the file. index must be from 0 to
        /// Count-1 of the list as read now; otherwise RemoveAt throws ArgumentOutOfRangeException,
        /// which this method does not catch, and the file is left unchanged.
        /// </summary>
        public void RemoveFromSharingFriends(int index)
        {
            List<SharingFriendUnit> lSharingUnit = ReadSharingFrineds();

            lSharingUnit.RemoveAt(index);

            SaveSharingFrineds(lSharingUnit);
        }
        #endregion

        #region SNS Common Information
        /// <summary>
        /// Writes the three flags as attributes on a single Information root element, replacing the
        /// whole file.
        /// </summary>
        public void SaveCommonInfo(SNSCommonUnit commonUnit)
        {
            XmlTextWriter textWriter = null;
            try
            {
                sSNSCommonFilePath = sSNSCommonFilePath.Replace(@"file:\", "");
                FileStream recordStream = new FileStream(sSNSCommonFilePath, FileMode.Create);

                textWriter = new XmlTextWriter(recordStream, null);

                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartDocument();
                textWriter.WriteComment("SNS Common Information");
                textWriter.WriteStartElement("Information");

                textWriter.WriteAttributeString("NeverShowWizard", commonUnit.sNeverShowWizard);
                textWriter.WriteAttributeString("SNSGadgetFirstLaunch", commonUnit.sSNSGadgetFirstLaunch);
                textWriter.WriteAttributeString("PhotoSharingFirstLaunch", commonUnit.sPhotoSharingFirstLaunch);

                textWriter.WriteEndElement();
                textWriter.WriteEndDocument();
                textWriter.Flush();

                textWriter.Close();
                recordStream.Close();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reads the flags back into a new SNSCommonUnit; fields stay empty when the file is
        /// missing or unreadable, and become null for any attribute the root lacks.
        /// </summary>
        public SNSCommonUnit ReadCommonInfo()
        {
            SNSCommonUnit commonUnit = new SNSCommonUnit();

            XmlTextReader textReader = null;
            try
            {
                sSNSCommonFilePath = sSNSCommonFilePath.Replace(@"file:\", "");

                textReader = new XmlTextReader(sSNSCommonFilePath);
                textReader.XmlResolver = null;

                textReader.MoveToContent();

                // A do-while is needed here, unlike in the sharing reader: Information is the
                // root, so the node MoveToContent lands on must be checked before reading on. For
                // a file written by SaveCommonInfo, the first pass fills the unit.
                do
                {
                    if ((textReader.NodeType == XmlNodeType.Element) && (textReader.Name.Equals("Information")) && (textReader.HasAttributes))
                    {

                        commonUnit.sNeverShowWizard = textReader.GetAttribute("NeverShowWizard");
                        commonUnit.sSNSGadgetFirstLaunch = textReader.GetAttribute("SNSGadgetFirstLaunch");
                        commonUnit.sPhotoSharingFirstLaunch = textReader.GetAttribute("PhotoSharingFirstLaunch");
                    }

                    if ((textReader.NodeType == XmlNodeType.EndElement) && (textReader.Name.Equals("Information")))
                    {
                        break;
                    }
                }
                while (textReader.Read());

                textReader.Close();
            }
            catch (Exception ex)
            {
                if (textReader != null)
                {
                    textReader.Close();
                }
            }

            return commonUnit;
        }
        #endregion
    }
}

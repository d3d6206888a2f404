/*
 * Records a Flickr friend and a Facebook friend into list 0 of XMLStorage, reads that list back
 * and prints each entry. It then saves an account and reads it through a second XMLStorage
 * instance. The two parts are independent: each writes and then reads back.
 */
using System;
using System.Collections.Generic;

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            XMLStorage.XMLStorage xStorage = new XMLStorage.XMLStorage();

            #region Selected friends
            XMLStorage.XMLStorage.FriendUnit xFlickrFriend = new XMLStorage.XMLStorage.FriendUnit();
            xFlickrFriend.sDisplayName = "Alice";
            xFlickrFriend.sFlickrUid = "12345@N01";
            xFlickrFriend.sFlickrName = "alice";

            XMLStorage.XMLStorage.FriendUnit xFacebookFriend = new XMLStorage.XMLStorage.FriendUnit();
            xFacebookFriend.sDisplayName = "Bob";
            xFacebookFriend.sFacebookUid = "100001";
            xFacebookFriend.sFacebookName = "Bob Smith";

            // List 0 is the one the Selected methods work on; the tests pair list 1 with the
            // Flickr clear call and list 2 with the Facebook one.
            xStorage.RecordFriend(new List<XMLStorage.XMLStorage.FriendUnit> { xFlickrFriend, xFacebookFriend }, 0);

            foreach (XMLStorage.XMLStorage.FriendUnit xUnit in xStorage.ReadFriend(0))
            {
                // A uid left unset prints as nothing between the quotes, since string
                // concatenation treats null as empty.
                Console.WriteLine("Friend: " + xUnit.sDisplayName + " (Flickr '" + xUnit.sFlickrUid + "', Facebook '" + xUnit.sFacebookUid + "')");
            }
            #endregion

            #region My account
            XMLStorage.XMLStorage.MyAccount xAccount = new XMLStorage.XMLStorage.MyAccount();
            xAccount.sEmailType = "POP3";
            xAccount.sEmail = "me@example.com";
            xAccount.sEmailPassword = "secret";
            xStorage.SaveMyAccount(xAccount);

            // A separate instance does the read, so the printed account comes from that read and
            // not from xAccount.
            XMLStorage.XMLStorage.MyAccount xRead = new XMLStorage.XMLStorage().ReadMyAccount();
            Console.WriteLine("Account: " + xRead.sEmailType + " " + xRead.sEmail + " / " + xRead.sEmailPassword);
            #endregion
        }
    }
}

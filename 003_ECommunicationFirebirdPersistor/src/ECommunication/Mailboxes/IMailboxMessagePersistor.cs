// The e-communication host's contract: storage of the mailboxes, their messages and the time of the last download.
using System;

namespace ECommunication.Mailboxes
{
    public interface IMailboxMessagePersistor
    {
        IMailboxMessageRecord CreateMailboxMessageRecord();

        IMailboxRecord CreateMailboxRecord();

        void DeleteLastMessagesDownloadTime(object dbTransactionContext);

        DateTime LoadLastMessageDownloadTime(object dbTransactionContext);

        IMailboxRecord[] LoadMailboxes(IMailboxFilter filter, object dbTransactionContext);

        IMailboxMessageInfoRecord[] LoadMessageInfos(IMailboxMessageFilter filter, object dbTransactionContext);

        IMailboxMessageRecord[] LoadMessages(IMailboxMessageFilter filter, object dbTransactionContext);

        string[] LoadYears();

        void SaveLastMessagesDownloadTime(DateTime lastMessagesDownloadTime, object dbTransactionContext);

        void SaveMailboxes(IMailboxRecord[] records, object dbTransactionContext);

        void SaveMessageInfos(IMailboxMessageInfoRecord[] records, object dbTransactionContext);

        void SaveMessages(IMailboxMessageRecord[] records, object dbTransactionContext);
    }
}

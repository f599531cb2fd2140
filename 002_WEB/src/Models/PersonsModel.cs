/*
 * Adds, finds, changes, enables and disables persons. Columns fixes the fourteen columns and their
 * order, which Select reads by index and the insert VALUES lists follow; DataSyncModel reuses
 * Columns, Select and AddParameters for its remote copy. Add and change first ask CardIdUsed
 * whether another person holds the card, then bind the shared fields through AddParameters.
 * Disable and enable only flip the flag through SetExists, and both PersonsQuery overloads and the
 * unusual check filter on it.
 */
using 隧道施工人员安全管理系统_WEB_.Data;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;


namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Worker data access against the `Personnel` table. A card id belongs to one person only;
    /// Exists is 1 for an enabled person and 0 for a disabled one.
    /// </summary>
    public class PersonsModel
    {
        /// <summary>
        /// Adding, removing or moving a name here shifts the indexes Select reads and the VALUES
        /// lists of both inserts, which must change with it.
        /// </summary>
        internal const string Columns = "`Id`, `Name`, `Sex`, `Age`, `CardId`, `Wno`, `Branch`, `Position`, `IdCard`, `ContactWay`, `Exists`, `Picture`, `SignIn`, `Message`";

        public bool PersonsAdd(PersonsData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Id 0 is passed so that no person is excluded from the card check.
            if (CardIdUsed(RequestObj.Data.CardId, 0))
            {
                ErrMessage = "卡号已存在";
                return false;
            }
            // A new person starts enabled and not signed in.
            MySqlCommand command = new MySqlCommand($"INSERT INTO `Personnel`({Columns}, `Subdomain`) VALUES (@Id, @Name, @Sex, @Age, @CardId, @Wno, @Branch, @Position, @IdCard, @ContactWay, 1, @Picture, 0, @Message, @Subdomain);");
            // A generated Id; the request's Id is not used.
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
            // AddParameters also binds @Subdomain, the extra column named after Columns.
            AddParameters(command, RequestObj.Data);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// The removed-persons output holds the record deleted, as it was before the delete.
        /// </summary>
        public bool PersonsRemove(GeneralIdDeleteClass RequestObj, out List<PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            ErrMessage = "";
            // The row is read before the delete so that it can be returned.
            MySqlCommand command = new MySqlCommand($"SELECT {Columns} FROM `Personnel` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // For an unknown Id this read succeeds with an empty list; the delete below then
            // affects no row and gives the not-found message, with the list still empty.
            if (!Select(command, out PersonsInfo, out ErrMessage))
            {
                return false;
            }
            command = new MySqlCommand("DELETE FROM `Personnel` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "人员不存在";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overload by card id and name; a card id of 0 or an empty name does not filter.
        /// </summary>
        public bool PersonsQuery(int CardId, string Name, bool Exists, out List<PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            // @CardId = 0 and @Name = '' switch their filters off inside the SQL: CardId 0, Name A
            // and Exists true return every enabled person named A, while CardId 7 with an empty
            // Name returns the enabled person holding card 7.
            MySqlCommand command = new MySqlCommand($"SELECT {Columns} FROM `Personnel` WHERE `Exists` = @Exists AND (@CardId = 0 OR `CardId` = @CardId) AND (@Name = '' OR `Name` = @Name);");
            command.Parameters.Add("@Exists", MySqlDbType.Int32).Value = Exists ? 1 : 0;
            command.Parameters.Add("@CardId", MySqlDbType.Int32).Value = CardId;
            // A null Name is bound as empty and so does not filter.
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Name == null ? "" : Name;
            return Select(command, out PersonsInfo, out ErrMessage);
        }

        /// <summary>
        /// Overload by branch and position; an empty branch or position does not filter.
        /// </summary>
        public bool PersonsQuery(string Branch, string Position, bool Exists, out List<PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            // Same pattern: an empty or null Branch or Position matches every row, while Exists
            // always applies.
            MySqlCommand command = new MySqlCommand($"SELECT {Columns} FROM `Personnel` WHERE `Exists` = @Exists AND (@Branch = '' OR `Branch` = @Branch) AND (@Position = '' OR `Position` = @Position);");
            command.Parameters.Add("@Exists", MySqlDbType.Int32).Value = Exists ? 1 : 0;
            command.Parameters.Add("@Branch", MySqlDbType.VarString).Value = Branch == null ? "" : Branch;
            command.Parameters.Add("@Position", MySqlDbType.VarString).Value = Position == null ? "" : Position;
            return Select(command, out PersonsInfo, out ErrMessage);
        }

        public bool PersonsChange(PersonsData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The person's own Id is excluded, so keeping one's current card passes while taking
            // another person's card fails.
            if (CardIdUsed(RequestObj.Data.CardId, RequestObj.Data.Id))
            {
                ErrMessage = "卡号已存在";
                return false;
            }
            // Exists and SignIn are left out; Disable/Enable and the sign-in change them.
            MySqlCommand command = new MySqlCommand("UPDATE `Personnel` SET `Name` = @Name, `Sex` = @Sex, `Age` = @Age, `CardId` = @CardId, `Wno` = @Wno, `Branch` = @Branch, `Position` = @Position, `IdCard` = @IdCard, `ContactWay` = @ContactWay, `Picture` = @Picture, `Message` = @Message, `Subdomain` = @Subdomain WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Data.Id;
            AddParameters(command, RequestObj.Data);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "人员不存在";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Disabling keeps the row; the person just stops matching queries run with Exists true.
        /// </summary>
        public bool PersonsDisable(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            return SetExists(RequestObj.Id, false, out ErrMessage);
        }

        public bool PersonsEnable(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            return SetExists(RequestObj.Id, true, out ErrMessage);
        }

        /// <summary>
        /// Unusual persons are enabled persons whose branch or position names no row of the
        /// `branch` or `position` table, as left behind by a branch delete that moves no members.
        /// </summary>
        public bool PersonsUnusualCheck(out List<PersonsInfo> UnusualPersons, out string ErrMessage)
        {
            // An enabled person whose Branch names no row of `branch` is listed even when the
            // position is valid; disabled persons are never listed.
            MySqlCommand command = new MySqlCommand($"SELECT {Columns} FROM `Personnel` WHERE `Exists` = 1 AND (`Branch` NOT IN (SELECT `Name` FROM `branch`) OR `Position` NOT IN (SELECT `Name` FROM `position`));");
            return Select(command, out UnusualPersons, out ErrMessage);
        }

        private bool SetExists(int Id, bool Exists, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("UPDATE `Personnel` SET `Exists` = @Exists WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@Exists", MySqlDbType.Int32).Value = Exists ? 1 : 0;
            // Zero rows updated, as for an unknown Id, gives the not-found message.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "人员不存在";
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when some row other than Id already holds CardId; the count is converted to int and
        /// compared with zero.
        /// </summary>
        private bool CardIdUsed(int CardId, int Id)
        {
            MySqlCommand command = new MySqlCommand("SELECT COUNT(*) FROM `Personnel` WHERE `CardId` = @CardId AND `Id` <> @Id;");
            command.Parameters.Add("@CardId", MySqlDbType.Int32).Value = CardId;
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            return Convert.ToInt32(SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray())) > 0;
        }

        internal static void AddParameters(MySqlCommand command, PersonsInfo Data)
        {
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@Sex", MySqlDbType.VarString).Value = Data.Sex == null ? "" : Data.Sex;
            command.Parameters.Add("@Age", MySqlDbType.Int32).Value = Data.Age;
            command.Parameters.Add("@CardId", MySqlDbType.Int32).Value = Data.CardId;
            command.Parameters.Add("@Wno", MySqlDbType.VarString).Value = Data.Wno == null ? "" : Data.Wno;
            command.Parameters.Add("@Branch", MySqlDbType.VarString).Value = Data.Branch == null ? "" : Data.Branch;
            command.Parameters.Add("@Position", MySqlDbType.VarString).Value = Data.Position == null ? "" : Data.Position;
            command.Parameters.Add("@IdCard", MySqlDbType.VarString).Value = Data.IdCard == null ? "" : Data.IdCard;
            command.Parameters.Add("@ContactWay", MySqlDbType.VarString).Value = Data.ContactWay == null ? "" : Data.ContactWay;
            command.Parameters.Add("@Picture", MySqlDbType.LongText).Value = Data.Picture == null ? "" : Data.Picture;
            command.Parameters.Add("@Message", MySqlDbType.VarString).Value = Data.Message == null ? "" : Data.Message;
            command.Parameters.Add("@Subdomain", MySqlDbType.VarString).Value = Data.Subdomain == null ? "" : Data.Subdomain;
        }

        /// <summary>
        /// Runs a SELECT of the columns above and reads the rows by position.
        /// </summary>
        internal static bool Select(MySqlCommand command, out List<PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            // Only the command's text and parameters are used; the query runs on the DBCon
            // connection string.
            ErrMessage = "";
            PersonsInfo = new List<PersonsInfo>();
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out Result, command.Parameters.ToArray()))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            // Indexes 0 to 13 follow Columns. Exists and SignIn read true for any non-zero value;
            // a NULL in Id, Age or CardId makes Convert throw, while NULL text becomes an empty
            // string.
            foreach (DataRow row in Result.Rows)
            {
                PersonsInfo.Add(new PersonsInfo
                {
                    Id = Convert.ToInt32(row[0]),
                    Name = row[1].ToString(),
                    Sex = row[2].ToString(),
                    Age = Convert.ToInt32(row[3]),
                    CardId = Convert.ToInt32(row[4]),
                    Wno = row[5].ToString(),
                    Branch = row[6].ToString(),
                    Position = row[7].ToString(),
                    IdCard = row[8].ToString(),
                    ContactWay = row[9].ToString(),
                    Exists = Convert.ToBoolean(row[10]),
                    Picture = row[11].ToString(),
                    SignIn = Convert.ToBoolean(row[12]),
                    Message = row[13].ToString()
                });
            }
            return true;
        }
    }
}

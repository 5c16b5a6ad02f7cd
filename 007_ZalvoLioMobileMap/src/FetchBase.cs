/*
 * Base for database fetch operations. Excute validates the wrapper, can generate SQL on the server
 * from TextBase types, and then hands off to the subclass's Execute. For stored procedures the
 * generated text fills the @sql and @countsql parameters; for other command types it replaces
 * cmd.Text. When validation fails, Excute returns an unsuccessful FetchResult that carries the
 * message.
 */
using ZalvoLio.Frame.Const;
using ZalvoLio.Mobile.Model.Domain;
using System;
using System.Linq;

namespace ZalvoLio.Mobile.Map
{
    abstract class FetchBase
    {
        public abstract FetchResult Execute(CmdWrapper cmd);
        /// <summary>
        /// 验证命令完整性，为空则返回NULL
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public virtual string Validate(CmdWrapper cmd)
        {
            if (cmd != null)
            {
                return null;
            }
            return "参数不能为null!";
        }
        private static TextBase CreateTextBase(string typeName)
        {
            Type type = Type.GetType(typeName);
            // A resolved type that is not a TextBase yields null, and TextBuilder.Get then
            // receives that null.
            if (type != null && !typeof(TextBase).IsAssignableFrom(type))
            {
                return null;
            }
            return Activator.CreateInstance(type) as TextBase;
        }
        public FetchResult Excute(CmdWrapper cmd)
        {
            string result = Validate(cmd);
            if (string.IsNullOrEmpty(result))
            {
                if (cmd.IsServer)
                {
                    if (cmd.CmdType == CmdType.StoredProcedure)
                    {
                        //查询
                        if (!string.IsNullOrEmpty(cmd.SqlType))
                        {
                            TextBase textBase = CreateTextBase(cmd.SqlType);
                            // Parameter names are compared through ToLower, so @SQL and @Sql also
                            // match. Parameters has to be non-null on this path.
                            DbParam pSql = cmd.Parameters.FirstOrDefault(p => p.Name.ToLower() == "@sql");
                            if (pSql != null)
                            {
                                pSql.Value = TextBuilder.Get(textBase, cmd.Tag);
                            }
                        }
                        //记录数
                        DbParam pSqlCount = cmd.Parameters.FirstOrDefault(p => p.Name.ToLower() == "@countsql");
                        // The count SQL is generated separately from SqlType. It is set only when
                        // both a @countsql parameter and a SqlCountType are present.
                        if (pSqlCount != null && !string.IsNullOrEmpty(cmd.SqlCountType))
                        {
                            TextBase textBase = CreateTextBase(cmd.SqlCountType);
                            pSqlCount.Value = TextBuilder.Get(textBase, cmd.Tag);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(cmd.SqlType))
                        {
                            TextBase textBase = CreateTextBase(cmd.SqlType);
                            cmd.Text = TextBuilder.Get(textBase, cmd.Tag);
                        }
                    }
                }
                return Execute(cmd);
            }
            else
            {
                return new FetchResult() { IsSuccess = false, Msg = result };
            }
        }

      
    }
}

namespace TEMPerV21.ClassModle
{
    public class RDingHelp
    {
        // 邮箱格式判断: one @ with a name before it and a domain after it, e.g. "bob@example.com".
        public bool validAtSym(string email)
        {
            int at = email.IndexOf('@');
            return at > 0 && at == email.LastIndexOf('@') && at < email.Length - 1;
        }
    }
}

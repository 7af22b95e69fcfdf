<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>请求已拦截</title></head>
<body>
  <p>您的请求含有不安全的字符，已被拦截。</p>
  <p><a href="../Default.aspx">返回首页</a></p>
</body>
</html>

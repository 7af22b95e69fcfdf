create table [log] ([SQL] ntext, [ErrMsg] ntext, [ErrType] nvarchar(50), [Page] nvarchar(255));

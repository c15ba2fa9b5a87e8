create table admin (
    userid int identity(1,1) primary key,
    username nvarchar(50),
    password nvarchar(50),
    usertype nvarchar(50)
);
create table article (
    id int identity(1,1) primary key,
    title nvarchar(200),
    keyword nvarchar(200),
    content ntext,
    bigclassid int,
    smallclassid int,
    origin nvarchar(200),
    author nvarchar(50),
    addtime nvarchar(50),
    hits int default 0
);
create table bigclass (
    bigclassid int identity(1,1) primary key,
    bigclassname nvarchar(50)
);
create table smallclass (
    smallclassid int identity(1,1) primary key,
    bigclassid int,
    smallclassname nvarchar(50)
);

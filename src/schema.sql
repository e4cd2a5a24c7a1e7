CREATE TABLE Publish
(
    publish_id INT PRIMARY KEY,
    name NVARCHAR(50)
);

CREATE TABLE Book
(
    book_id INT PRIMARY KEY,
    title NVARCHAR(100),
    publish_id INT REFERENCES Publish (publish_id)
);

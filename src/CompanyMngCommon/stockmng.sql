-- Stock database stockmng, tables used by BillOfMaterial. Loading it again does no harm.
CREATE DATABASE IF NOT EXISTS stockmng;
CREATE USER IF NOT EXISTS 'stockmng'@'localhost' IDENTIFIED BY 'stockmng';
GRANT ALL PRIVILEGES ON stockmng.* TO 'stockmng'@'localhost';

CREATE TABLE IF NOT EXISTS stockmng.tblStockItems (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    ManufacturerPartNumber VARCHAR(255),
    Description VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS stockmng.tblBomItems (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    BomId INT NOT NULL,
    VariantId INT NOT NULL,
    Active BOOLEAN NOT NULL,
    Edited DATETIME NOT NULL,
    StockItemId INT NOT NULL,
    StockItemPartNumber VARCHAR(255),
    ItemReference TEXT,
    ItemQuantity INT NOT NULL
);

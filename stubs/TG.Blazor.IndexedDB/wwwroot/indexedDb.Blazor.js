// Stand-in for the TG.Blazor.IndexedDB package's script: the browser side of IndexedDBManager.
window.TGIndexedDB = (() => {
    let db;

    // Opens the database once; an upgrade creates each configured store with its key path.
    const open = dbStore => db ??= new Promise((resolve, reject) => {
        const request = indexedDB.open(dbStore.dbName, dbStore.version);
        request.onupgradeneeded = () => dbStore.stores
            .filter(store => !request.result.objectStoreNames.contains(store.name))
            .forEach(store => request.result.createObjectStore(store.name,
                { keyPath: store.primaryKey.keyPath, autoIncrement: store.primaryKey.auto }));
        request.onsuccess = () => resolve(request.result);
        request.onerror = () => reject(request.error);
    });

    const run = async (dbStore, storeName, mode, action) => {
        const store = (await open(dbStore)).transaction(storeName, mode).objectStore(storeName);
        return new Promise((resolve, reject) => {
            const request = action(store);
            request.onsuccess = () => resolve(request.result ?? null);
            request.onerror = () => reject(request.error);
        });
    };

    return {
        getRecordById: (dbStore, storeName, id) => run(dbStore, storeName, 'readonly', store => store.get(id)),
        updateRecord: (dbStore, storeName, data) => run(dbStore, storeName, 'readwrite', store => store.put(data))
    };
})();
